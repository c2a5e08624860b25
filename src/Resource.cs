/*
 * Holds the drawing assets shared across the program in static arrays: rectangles, brushes, fonts
 * and bitmaps. Other code picks each asset by its array index, and all of them are created once,
 * when the class is first used.
 */
using System.Drawing;

namespace RPGバトルシステム_
{
	class Resource
	{
		public static Rectangle[] Rect = new Rectangle[] {
			new Rectangle(280,252,325,50),	new Rectangle(275,250,325,50)
		};
		public static SolidBrush[] sb = new SolidBrush[] {
			new SolidBrush(Color.Black),	new SolidBrush(Color.White),
			new SolidBrush(Color.Red),	new SolidBrush(Color.Green)
		};
		public static Font[] f = new Font[] {
			new Font("BIZ UDB ゴシック",32),	new Font("BIZ UDB ゴシック",100),
		};
		
		/// <summary>
		/// These images are loaded from files in the working directory during static
		/// initialization, so a missing file makes the first use of this class throw.
		/// </summary>
		public static Bitmap[] bm = new Bitmap[] {
			new Bitmap("battle_Back.png"),	new Bitmap("explosion_0.png")
		};
		public static Bitmap[] CharaBM = new Bitmap[] {
			new Bitmap("enemy_0.png"),	new Bitmap("enemy_1.png"),
			new Bitmap("player_0.png"),	new Bitmap("player_1.png")
		};
	}
}
