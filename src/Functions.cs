/*
 * Builds and draws a turn-based battle scene for a Windows Forms game. Battle fills the shared
 * Program.mEnemy and Program.mHPBar arrays from binary data files. Character holds each fighter's
 * stats and resolves hits, while MessageLog, HPBar, Result, BackImage and Btn each paint one layer
 * when Program walks its draw lists. Character.Damage is the hub of a turn: it clamps HP, regains
 * MP, refreshes gauges, sets Result flags and changes Program.PlayerTurn. Static flags on
 * MessageLog and TimerProgram carry menu and animation state between key presses, timer ticks and
 * paints.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace RPGバトルシステム_
{
	class Battle //戦闘システム
	{
		/// <summary>
		/// These fields hold the last values read from the data files, and each pass of the
		/// constructor loop overwrites them.
		/// </summary>
		string data1_1;
		int data2_1, data2_2, data2_3;
		int data3_1, data3_2, data3_3;

		Random r = new Random();

		public Battle(int idx)
        {
			//Characterの引数に入れるランダム値の生成
			Program.mEnemy = new Character[idx];
			Console.WriteLine(Program.mEnemy.Length);

			// The array has one extra slot. Index 0 belongs to the player and is filled by Program
			// after this constructor returns, so enemy i uses slot i + 1.
			Program.mHPBar = new HPBar[Program.mEnemy.Length+1];

			// Each pass picks an enemy type rnd1 of 1 or 2 and a level rnd2 of 1 to 4.
			for (int i = 0; i < idx; i++)
			{
				//敵の種類決定
				int rnd1 = r.Next(0, 2) + 1;

				//ステータス（レベル）決定
				int rnd2 = r.Next(0, 4) + 1;

				//エネミー名前のデータ取得
				string data1 = "エネミーリスト.txt";
				using (BinaryReader reader1 = new BinaryReader(new FileStream(data1, FileMode.Open)))
				{
					// The list file is reopened from its start for every enemy and rnd1 strings
					// are consumed, so the name kept is the rnd1-th entry; rnd1 = 2 skips the
					// first name. Reading past the end throws EndOfStreamException.
					for (int j = 0; j < rnd1; j++)
					{
						data1_1 = reader1.ReadString();
					}
					Console.WriteLine("data1_1 = " + data1_1);
				}

				//エネミー「名前」.txtを検索してステータスを取得する
				string data2 = data1_1+".txt";
				using (BinaryReader reader2 = new BinaryReader(new FileStream(data2, FileMode.Open)))
				{
					// The per-name file supplies three ints, which the Character call below uses
					// as the image index and the drawn width and height.
					data2_1 = reader2.ReadInt32();
					data2_2 = reader2.ReadInt32();
					data2_3 = reader2.ReadInt32();
					Console.WriteLine("data2_1 = " + data2_1);
					Console.WriteLine("data2_2 = " + data2_2);
					Console.WriteLine("data2_3 = " + data2_3);
				}

				string data3 = data1_1 + "_ステータス.txt";
				using (BinaryReader reader3 = new BinaryReader(new FileStream(data3, FileMode.Open)))
				{
					// Each level has one row of three ints, which Character receives as max HP,
					// max MP and attack. Reading rnd2 rows and keeping the last selects that
					// level's row, so rnd2 = 3 keeps the third row.
					for (int j = 0; j < rnd2; j++)
					{
						data3_1 = reader3.ReadInt32();
						data3_2 = reader3.ReadInt32();
						data3_3 = reader3.ReadInt32();
					}
					Console.WriteLine("lv = " + rnd2);
					Console.WriteLine("data3_1 = " + data3_1);
					Console.WriteLine("data3_2 = " + data3_2);
					Console.WriteLine("data3_3 = " + data3_3);

				}

				//最初のエネミーの表示は１体のときだけ少し座標を調整
                if (idx == 1)
                {
					// Character takes the name, image index and level, then the level row,
					// position and size. A lone enemy sits at x = 615, which is the middle of the
					// three slots used below.
					Program.mEnemy[0] = new Character(data1_1, data2_1, rnd2, data3_1, data3_2, data3_3, 150 * 4 + 15, 65, data2_2, data2_3, true);
					Program.mHPBar[1] = new HPBar(150 * 4 + 15, 50, Program.mEnemy[0].mMHP, Program.mEnemy[0].mHP, Program.mEnemy[0].mMMP, Program.mEnemy[0].mMP);
				}
                else
                {
					// Slots are 150 px apart starting at x = 465, so i = 0, 1, 2 gives 465, 615
					// and 765. Each HP bar sits at y 50, above its sprite at y 65.
					Program.mEnemy[i] = new Character(data1_1, data2_1, rnd2, data3_1, data3_2, data3_3, i * 150 + 465, 65, data2_2, data2_3, true);
					Program.mHPBar[i + 1] = new HPBar(i * 150 + 465, 50, Program.mEnemy[i].mMHP, Program.mEnemy[i].mHP, Program.mEnemy[i].mMMP, Program.mEnemy[i].mMP);
				}
			}

		}
	}

	/// <summary>
	/// Holds the stats, position and turn flags of one fighter. It is also an IDraw, so it can sit
	/// in Program.mBattleDraw.
	/// </summary>
	class Character : IDraw
    {

		public string mName;
		public int mResImgNum;
		public int mLV;
		public int mMHP = 100;
		public int mMMP = 100;
		public int mHP;
		public int mMP;
		public int mAtk;
		public int X;
		public int Y;
		public int off_X;
		public int off_Y;

		public int State = 0;
		public int DefenseTurn = 0;

		public bool mDefense = false;
		public bool mExplosion = false;
		public bool mExplosionImage = false;

		public int Image_S = 1;
		
		/// <summary>
		/// Max and current values start equal. Enemies then drop MP to 0, so MP has to build up
		/// through Damage before an explosion can trigger.
		/// </summary>
		public Character(string name, int imgnum, int lv, int mhp, int mmp,int matk, int x, int y, int off_x, int off_y,bool enemy)
        {
			mName = name;
			mResImgNum = imgnum;
			mLV = lv;
			mHP = mMHP = mhp;
			mMP = mMMP = mmp;
			mAtk = matk;
			X = x;
			Y = y;
			off_X = off_x;
			off_Y = off_y;

			if(enemy == true) //エネミーなら
            {
				mMP = 0; //エネミーのMPは全て削る
			}

		}
		public void Damage(int _damage)
        {
			// The branch depends on the global turn flag, not on whether this object is an enemy.
			// During the player's turn this object is the enemy being hit; otherwise the hit lands
			// on this object, but the loss check below reads Program.mPlayer.
			if (Program.PlayerTurn)
			{
				mHP -= _damage;
				if (mHP <= 0)
				{
					mHP = 0;
					// Win is set only once no enemy in the array has HP above 0. The enemy just
					// hit has already been clamped to 0.
					bool Win = true;
					for (int i = 0; i < Program.mEnemy.Length; i++)
					{
						if (Program.mEnemy[i].mHP > 0)
						{
							Win = false;
						}
					}
					if (Win)
					{
						Result.Win = true;
						TimerProgram.mReturnTitle = true;
					}
				}

				// The enemy that was hit regains 15 MP, capped at its max. With a max of 30 and 20
				// MP it goes to 35, then back to 30.
				if (mMP < mMMP)
				{
					mMP += 15;
					if (mMP > mMMP)
					{
						mMP = mMMP;
					}
				}

				Program.mHPBar[0].BarHPupdate(Program.mPlayer.mHP, Program.mPlayer.mMP); //HPゲージの更新

				for (int i = 0; i < Program.mEnemy.Length; i++)
                {
					Program.mHPBar[i+1].BarHPupdate(Program.mEnemy[i].mHP, Program.mEnemy[i].mMP); //HPゲージの更新				 

					// Because MP was just topped up, an enemy that reaches its max here is flagged
					// with mExplosion and its MP restarts from 0.
					if (Program.mEnemy[i].mMP == Program.mEnemy[i].mMMP) //行動前にエネミーのMPがMAXだったら大爆発
                    {
						Program.mEnemy[i].mExplosion = true;
						Program.mEnemy[i].mMP = 0;
					}
				}

				if (Result.Win == false && Result.Lose == false) //一利でもプレイヤー側の勝敗判定が入ったら敵のターンに移らない
				{
					Program.PlayerTurn = false;
				}

			}
			else
			{
                if (mDefense == false)
                {
					mHP -= _damage;
				}
				else
                {
					// Guarding halves the hit with integer division, so 15 becomes 7. The guard
					// lasts two hits counted by DefenseTurn, which BattleMotion resets to 0 each
					// time Defense is chosen.
					mHP -= _damage / 2;
					DefenseTurn++;
					if (DefenseTurn == 2)
					{
						mDefense = false;
					}
				}
				if (Program.mPlayer.mHP <= 0)
				{
					Program.mPlayer.mHP = 0;
					Result.Lose = true;
					TimerProgram.mReturnTitle = true;
				}
				// The player gains 5 MP for each hit taken, capped at max, but a zero-damage hit
				// gives nothing.
				if (Program.mPlayer.mMP < Program.mPlayer.mMMP && _damage != 0)
				{
					Program.mPlayer.mMP += 5;
					if (Program.mPlayer.mMP > Program.mPlayer.mMMP)
					{
						Program.mPlayer.mMP = Program.mPlayer.mMMP;
					}
				}

				TimerProgram.mPlayerFlashNumber = 0;
				TimerProgram.tm_Check5 = -1;

				Program.mHPBar[0].BarHPupdate(Program.mPlayer.mHP, Program.mPlayer.mMP);
				Program.mHPBar[1].BarHPupdate(Program.mEnemy[0].mHP, Program.mEnemy[0].mMP);
			}
		}

		public void draw(Graphics g)
        {
			if (!Program.Title) //タイトル表示中は戦闘キャラを表示しない
            {
				// The sprite size is the width and height from the enemy's data file multiplied by
				// Image_S.
				g.DrawImage(Resource.CharaBM[mResImgNum], X, Y, off_X * Image_S, off_Y * Image_S);

				if (mExplosionImage) //大爆発画像の表示
                {
					g.DrawImage(Resource.bm[1], X - 500, Y - 200, 800, 700);
				}
			}
		}

	}
	/// <summary>
	/// Holds a name, a finished damage figure (Rate) and an MP cost. damageEnemy passes Rate
	/// straight through as the damage.
	/// </summary>
	class Skill
	{
		public string Name;
		public float Rate;
		public int PullMP;

		public Skill(string name,float rate,int pullmp)
        {

			Name = name;
			Rate = rate;
			PullMP = pullmp;
        }
	}
	class SkillList
	{
		/// <summary>
		/// The list is built once, when SkillList is first used, from the player's attack at that
		/// moment. With the starting attack of 20 the three skills deal 30, 40 and 200 and cost 7,
		/// 15 and 50 MP.
		/// </summary>
		public static Skill[] SkillNumberList = {new Skill("グーパンチ",Program.mPlayer.mAtk * 1.5f,7),
														  new Skill("チョーキック", Program.mPlayer.mAtk * 2,15),
														  new Skill("必殺 シャキンシャキン", Program.mPlayer.mAtk * 10, 50)
		};
	}
	/// <summary>
	/// Draws the command menu, skill window and target cursor. Its static flags and cursor y values
	/// are set by Program's key handlers, and its instance fields are reached through
	/// Program.mMessageLog.
	/// </summary>
	class MessageLog : IDraw
	{
		SolidBrush sb = new SolidBrush(Color.Black);
		SolidBrush sbWhite = new SolidBrush(Color.White);
		Pen p = new Pen(Color.White,4.0f);
		Font[] f = {new Font("Yu Gothic UI", 14.0f), new Font("Yu Gothic UI", 18.0f) };

		public static bool mSkillChoice = false;
		public static bool mEnemyChoice = false;

		public static bool mAttack = true;
		public static bool mSkill = false;
		public static bool mDefense = false;
		public static bool mEscape = false;

		/// <summary>
		/// Cursor row r sits at y 393 + 30 r, lined up with text rows at 390 + 30 r.
		/// </summary>
		public static int mMark_Y = 393;

		public int mSkillIdx = 0;
		public int mEnemyIdx = 0;

		/// <summary>
		/// Maps each drawn row of the enemy list to an index in Program.mEnemy.
		/// </summary>
		public List<int> enemyidx = new List<int>();

		public static string mMark = "▶";

		public int mMark_SkillChoice_Y = 293;
		public static string mMark_SkillChoice = "▶";

		public int mMark_EnemyChoice_Y = 393;
		public static string mMark_EnemyChoice = "▶";

		public void draw(Graphics g)
        {
			if (!Program.Title) //タイトル表示画面中線を出さない
            {
				p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
				g.FillRectangle(sb, 50, 380, 800, 200); //HPゲージなどより前に描画したいのでここで描画
				g.DrawRectangle(p, 55, 385, 200, 190);
				g.DrawRectangle(p, 265, 385, 580, 190);
				g.DrawString("　通常攻撃", f[1], sbWhite, 70.0f, 390.0f);
				g.DrawString("　スキル", f[1], sbWhite, 70.0f, 420.0f);
				g.DrawString("　防御", f[1], sbWhite, 70.0f, 450.0f);
				g.DrawString("　逃げる", f[1], sbWhite, 70.0f, 480.0f);

				//選択矢印表示
				g.DrawString(mMark, f[0], sbWhite, 70.0f, mMark_Y);

				// The list is rebuilt on every paint. With enemy 0 dead and enemies 1 and 2 alive
				// it becomes [1, 2], so row 0 targets enemy 1 and dead enemies drop out of both
				// the list and the cursor range.
				for (int i = enemyidx.Count - 1; i >= 0; i--)
				{
					enemyidx.Remove(enemyidx[i]);
				}

				for (int i = 0; i < Program.mEnemy.Length; i++)
				{
					if (Program.mEnemy[i].mHP > 0)
					{
						enemyidx.Add(i);
					}
				}

				//各敵の名前とレベルの表示
				for (int i = 0; i < enemyidx.Count; i++)
				{
					g.DrawString(Program.mEnemy[enemyidx[i]].mName, f[1], sbWhite, 320.0f, i * 30 + 390);
					g.DrawString("Lv." + Program.mEnemy[enemyidx[i]].mLV, f[1], sbWhite, 520.0f, i * 30 + 390);
				}

				if (mSkillChoice && !mEnemyChoice) //スキル選択中ならスキル選択画面を表示
				{
					g.FillRectangle(sb, 220, 280, 350, 200);
					g.DrawRectangle(p, 225, 285, 340, 190);

					g.DrawString(mMark_SkillChoice, f[0], sbWhite, 240.0f, mMark_SkillChoice_Y);
					for (int i = 0; i < 3; i++)
					{
						// Cost and current MP are shown as, for example, "7/20", right-aligned to
						// x 550 by measuring the string.
						g.DrawString("　" + SkillList.SkillNumberList[i].Name, f[1], sbWhite, 240.0f, i * 30 + 290);
						string str = SkillList.SkillNumberList[i].PullMP.ToString() + '/' + Program.mPlayer.mMP.ToString();
						SizeF sf = g.MeasureString(str, f[0]);
						g.DrawString(str, f[0], sbWhite, 550.0f - sf.Width, i * 30 + 295);
					}
					// Row 3, at y 380 = 290 + 3 × 30, is the cancel entry that SkillMotion treats
					// as index 3.
					g.DrawString("　やめる", f[1], sbWhite, 240.0f, 380.0f);
				}

				if (mEnemyChoice) //エネミー選択中ならその小窓のカーソルを表示
				{
					g.DrawString(mMark_EnemyChoice, f[0], sbWhite, 290.0f, mMark_EnemyChoice_Y);
				}
			}
		}
	}
	/// <summary>
	/// Draws the HP and MP gauges for one fighter. It keeps its own copies of HP and MP, so the
	/// gauges change only when BarHPupdate is called.
	/// </summary>
	class HPBar : IDraw
	{
		Rectangle mHPNumberRect;
		Rectangle mMHPRect;
		Rectangle mMMPRect;
		Rectangle mHPRect;
		Rectangle mMPRect;


		float mBarHP = 120;
		float mBarMP = 120;
		float BarHP;
		float BarMP;

		int MHP, MMP,HP, MP;

		int mX, mY;

		SolidBrush sbRed = new SolidBrush(Color.FromArgb(255, 255, 20, 20));
		SolidBrush sbBlue = new SolidBrush(Color.FromArgb(255, 60, 90, 255));
		SolidBrush sbGray = new SolidBrush(Color.FromArgb(255, 60, 60, 60));
		SolidBrush sbGreen = new SolidBrush(Color.FromArgb(255, 0, 230, 0));
		SolidBrush sbBlack = new SolidBrush(Color.Black);

		Font f10 = new Font("Yu Gothic UI", 10.0f);
		Font f11 = new Font("Yu Gothic UI", 11.0f);
		Font f12 = new Font("Yu Gothic UI", 12.0f);

		public int Image_S = 1;

		public HPBar(int x, int y, int mhp, int hp, int mmp, int mp)
        {
			HP = hp;
			MP = mp;
			MHP = mhp;
			MMP = mmp;
			mX = x;
			mY = y;

			// After these lines mBarHP and mBarMP hold pixels per point over a 120 px bar. A max
			// HP of 100 gives 1.2, so 50 HP draws 60 px, with the int cast truncating any
			// fraction.
			mBarHP /= MHP;
			mBarMP /= MMP;

			BarHP = mBarHP * HP;
			BarMP = mBarMP * MP;

			mHPNumberRect = new Rectangle(mX, mY - 23, 120, 30);
			mMHPRect = new Rectangle(mX, mY, 120, 10);
			mMMPRect = new Rectangle(mX, mY + 11, 120, 4);
			mHPRect = new Rectangle(mX, mY, (int)BarHP, 10);
			mMPRect = new Rectangle(mX, mY + 11, (int)BarMP, 4);
		}

		public void BarHPupdate(int hp,int mp)
        {
			HP = hp;
			MP = mp;
			BarHP = mBarHP * HP;
			BarMP = mBarMP * MP;
			mHPRect = new Rectangle(mX, mY, (int)BarHP, 10);
			mMPRect = new Rectangle(mX, mY + 11, (int)BarMP, 4);
		}

		public void draw(Graphics g)
        {
			if (!Program.Title && Image_S == 1) //タイトル画面中、拡大中は表示しない
            {
				g.DrawString("HP", f12, sbBlack, mX, mY - 33);
				g.DrawString("MP", f10, sbBlack, mX+1, mY - 18);

				// Draws a black frame one pixel larger than the bars on every side.
				g.FillRectangle(sbBlack, mX-1, mY-1, 122, 17);
				
				//下の区切り線
				g.FillRectangle(sbBlack, mX, mY + 10, 120, 1);

				//描画の順番決定
				g.FillRectangle(sbRed, mMHPRect);
				// The full-width red and gray rectangles are painted first, so the green and blue
				// current bars cover them and only the lost part shows through.
				g.FillRectangle(sbGray, mMMPRect);
				g.FillRectangle(sbGreen, mHPRect);
				g.FillRectangle(sbBlue, mMPRect);

				g.DrawString(HP.ToString() + "/" + MHP.ToString(), f12, sbBlack, mX + 30, mY - 33);
				g.DrawString(MP.ToString(), f10, sbBlack, mX + 30, mY - 18);
			}
        }
	}
	/// <summary>
	/// Draws the battle outcome. Win is checked before Lose and Escape, so only one message shows.
	/// Each paint that has an outcome also stops the cursor animation and resets the arrow.
	/// </summary>
	class Result : IDraw
	{
		Font[] f = { new Font("Yu Gothic UI", 36.0f), new Font("Yu Gothic UI", 64.0f) };
		public static bool Win = false;
		public static bool Lose = false;
		public static bool Escape = false;
		public void draw(Graphics g)
        {
			if (!Program.Title) //タイトル表示中は表示しない
            {
				if (Win) //Winのとき
				{
					g.DrawString("Win!", f[1], Resource.sb[0], 350.0f, 200.0f);
					TimerProgram.mMarkAnime = false;
					MessageLog.mMark = "▶";
				}
				else if (Lose) //Loseのとき
				{
					g.DrawString("Lose", f[1], Resource.sb[0], 350.0f, 200.0f);
					TimerProgram.mMarkAnime = false;
					MessageLog.mMark = "▶";
				}
				else if (Escape) //逃げるを選択したとき
				{
					g.DrawString("あなたはスライム相手に逃げました。", f[0], Resource.sb[0], 120.0f, 50.0f);
					TimerProgram.mMarkAnime = false;
					MessageLog.mMark = "▶";
				}
			}
        }
	}
	class BackImage : IDraw //背景画像
    {
		public void draw(Graphics g)
        {
			if (!Program.Title)
            {
				g.DrawImage(Resource.bm[0], 0, 0, 900, 600);
            }
		}
	}

	/// <summary>
	/// Draws a filled rectangle mMRect with text laid out in mSRect; only mMRect is used for hit
	/// tests.
	/// </summary>
	class Btn : IDraw //ボタン描画
    {
		string mText;
		Font mFont;
		SolidBrush mSsb;
		SolidBrush mMsb;
		Rectangle mSRect;
		Rectangle mMRect;

		public Btn(string text,Font font,SolidBrush ssb,SolidBrush msb,Rectangle srect,Rectangle mrect)
        {
			mText = text;
			mFont = font;
			mSsb = ssb;
			mMsb = msb;
			mSRect = srect;
			mMRect = mrect;
        }

		public void draw(Graphics g)
        {
			g.FillRectangle(mMsb, mMRect);
			g.DrawString(mText, mFont, mSsb, mSRect);
		}

		public bool contains(MouseEventArgs e)
        {
			return mMRect.Contains(e.X, e.Y);
        }

		public event EventHandler Click;

		/// <summary>
		/// Raises Click only when the press lies inside mMRect and a handler is attached.
		/// </summary>
		public void MouseDown(MouseEventArgs e)
        {
			if (contains(e) && Click != null) //ボタンの中が押されたら
				Click(this, e);
        }
	}
}
