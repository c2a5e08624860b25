/*
 * Contract for objects that draw themselves onto a supplied Graphics surface.
 */
using System.Drawing;

namespace RPGバトルシステム_
{
	internal interface IDraw
	{
		void draw(Graphics g);
	}
}
