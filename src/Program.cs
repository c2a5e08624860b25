/*
 * Hosts the game in a 900×600 double-buffered Form. A 100 ms timer runs TimerProgram.Timer_Tick
 * and repaints. OnPaint draws either the title list or the battle list, depending on the static
 * Title and Battle flags. The first key press or a click on the start button creates the enemies
 * through Battle and inserts them and their HP bars into the battle list. Later key presses go to
 * one of three menu handlers chosen by the MessageLog choice flags, and attacks end in
 * Character.Damage, which may pass the turn to the enemy.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;


namespace RPGバトルシステム_
{
	class Program : Form
	{
		/// <summary>
		/// The player uses image index 3, level 1, 100 HP, 100 MP and attack 20, and is drawn at
		/// (150, 125) at 158×210. It is not an enemy, so its MP starts full.
		/// </summary>
		public static Character mPlayer = new Character("プレイヤー",3,1,100,100,20,150,125,158,210,false);
		public static Character[] mEnemy; //モンスターの情報

		public static MessageLog mMessageLog = new MessageLog();
		private BackImage mBackImage = new BackImage();
		private Btn mBtn;
		public static HPBar[] mHPBar;
		private Result mResult = new Result();

		public static List<IDraw> mBattleDraw = new List<IDraw>();
		List<IDraw> mTitleDraw = new List<IDraw>();

		public static Timer tm = new Timer();

		Random r = new Random();

		//プレイヤーのターンであるとき
		public static bool PlayerTurn = true;
		public static bool EndTurn = false;

		public static bool PlayerAttack = false;
		public static bool Battle = false; //戦闘中であることの判定
		public static bool Title = true;

		/// <summary>
		/// Holds the array index of the enemy targeted last, set from the selected row in
		/// damageEnemy.
		/// </summary>
		public static int EnemyArrayNumber = 0;


		public Program()
		{
			ClientSize = new System.Drawing.Size(900, 600);
			DoubleBuffered = true;
			tm.Interval = 100;
			tm.Tick += new EventHandler(timer);
			MouseDown += new MouseEventHandler(mouse);
			tm.Start();

			// mouse forwards every click to this button, and its Click event triggers start.
			mBtn = new Btn("ゲームスタート！", Resource.f[0], Resource.sb[0], Resource.sb[1], Resource.Rect[0], Resource.Rect[1]);

			mBtn.Click += new EventHandler(start);

			mTitleDraw.Add(mBtn);

			mBattleDraw.Add(mBackImage);
			mBattleDraw.Add(mPlayer);
			mBattleDraw.Add(mResult);
			mBattleDraw.Add(mMessageLog);
		}

		public void timer(object sender, EventArgs e)
        {
			TimerProgram.Timer_Tick();

			Invalidate();
		}

		public void mouse(object sender, MouseEventArgs e)
        {
			mBtn.MouseDown(e);
			Invalidate();
        }

		public void start(object sender, EventArgs e) //ボタンが押されたら
		{
			if (Title) //タイトル画面ならキー入力と同じく戦闘開始
				OnKeyDown(new KeyEventArgs(Keys.Enter));
		}

		void damageEnemy(float d, int m) //モンスターに与えるダメージ
        {
			// mEnemyIdx is a row in the drawn enemy list, and enemyidx turns it into an array
			// index.
			EnemyArrayNumber = mMessageLog.enemyidx[mMessageLog.mEnemyIdx];
			mPlayer.mMP -= m; //与えるダメージと使ったMP
			// This runs while PlayerTurn is true, so Damage takes its player-turn branch. The
			// float is truncated, so 30.0 becomes 30.
			mEnemy[EnemyArrayNumber].Damage((int)d);
			PlayerAttack = true;
			TimerProgram.mMarkAnime = false;
			TimerProgram.mEnemyFlashNumber = 0;
			TimerProgram.tm_Check2 = 1;
			TimerProgram.tm_Check4 = -1;
			// Both pickers are closed, so the next key returns to the main command menu.
			MessageLog.mEnemyChoice = false;
			MessageLog.mSkillChoice = false;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			Keys keyValue = e.KeyCode;

			if (Title) //タイトル画面なら
            {
				//出現するエネミーの数（1～3体）
				int rnd = r.Next(0,3) + 1;

				// Battle's constructor works only through its side effects on mEnemy and mHPBar,
				// so the object itself is discarded.
				new Battle(rnd);

				// The player's gauge goes into slot 0, which Battle left empty.
				mHPBar[0] = new HPBar(180, 150, mPlayer.mMHP, mPlayer.mHP, mPlayer.mMMP, mPlayer.mMP);

				// Enemies are inserted after the background and player, and the bars after them.
				// This gives the paint order background, player, enemies, HP bars, result, message
				// log.
				mBattleDraw.InsertRange(2, mEnemy);
				mBattleDraw.InsertRange(2 + mEnemy.Length, mHPBar);

				Title = false; //タイトル画面の解除
				Battle = true; //戦闘中を知らせる
				TimerProgram.mMarkAnime = true; //マーク矢印のアニメーションの呼び出し
			}

			else if(Battle) //戦闘中なら
            {
				// Input is ignored once an outcome is set and while the enemy acts.
				if(Result.Escape ||Result.Win || Result.Lose || PlayerTurn == false)
                {
					return;
                }

				if (MessageLog.mEnemyChoice) //エネミー選択中なら
				{
					AttackMotion(keyValue);
				}
				else if (MessageLog.mSkillChoice) //スキル選択中なら
                {
					SkillMotion(keyValue);
                }
				else if (!MessageLog.mSkillChoice && !MessageLog.mEnemyChoice) //エネミーとスキル選択中でないなら
                {
					BattleMotion(keyValue);
				}

				TimerProgram.tm_Check0 = 0;
				Invalidate();
            }
		}

		void AttackMotion(Keys keyValue)
        {
			// Enter deals damage to the highlighted enemy. An mSkillIdx of -1, set by
			// BattleMotion, means a plain attack at mPlayer.mAtk with no MP cost.
			if (keyValue == Keys.Return)
			{
				//通常攻撃かスキルかの判定
				if (mMessageLog.mSkillIdx == -1)
				{
					//通常攻撃
					damageEnemy(mPlayer.mAtk, 0);
					mMessageLog.mSkillIdx = 0;
				}
				else
				{
					//スキル
					damageEnemy(SkillList.SkillNumberList[mMessageLog.mSkillIdx].Rate, SkillList.SkillNumberList[mMessageLog.mSkillIdx].PullMP);
				}

				//リセット
				MessageLog.mMark_Y = 393;
				mMessageLog.mMark_EnemyChoice_Y = 393;
				MessageLog.mAttack = true;
				MessageLog.mSkill = false;
			}

			if (keyValue == Keys.Up)
			{
				if (mMessageLog.mEnemyIdx > 0)
				{
					mMessageLog.mEnemyIdx--;
					mMessageLog.mMark_EnemyChoice_Y = mMessageLog.mEnemyIdx * 30 + 393;
				}
			}

			if (keyValue == Keys.Down)
			{
				// The cursor stays within the living enemies, and its y follows the 393 + 30 × row
				// layout.
				if (mMessageLog.mEnemyIdx < mMessageLog.enemyidx.Count - 1)
				{
					mMessageLog.mEnemyIdx++;
					mMessageLog.mMark_EnemyChoice_Y = mMessageLog.mEnemyIdx * 30 + 393;
				}
			}

			MessageLog.mMark_EnemyChoice = "▶";
		}

		void SkillMotion(Keys keyValue)
        {
			if (keyValue == Keys.Return) //「決定」キーが押されたら
			{
				// Enter opens target selection only when the highlighted skill is affordable;
				// otherwise nothing changes. Index 3 is the cancel row and closes the skill
				// window.
				for (int i = 0; i < 3; i++)
				{
					if (mMessageLog.mSkillIdx == i && mPlayer.mMP >= SkillList.SkillNumberList[i].PullMP)
					{
						mMessageLog.mEnemyIdx = 0;
						MessageLog.mEnemyChoice = true;
					}
					else if (mMessageLog.mSkillIdx == 3)
					{
						MessageLog.mSkillChoice = false;
					}
				}
			}

			if (keyValue == Keys.Up)
			{
				if (mMessageLog.mSkillIdx > 0)
				{
					mMessageLog.mSkillIdx--;
					mMessageLog.mMark_SkillChoice_Y = mMessageLog.mSkillIdx * 30 + 293;
				}
			}

			if (keyValue == Keys.Down)
			{
				// Down stops at row 3, the cancel entry.
				if (mMessageLog.mSkillIdx < 3)
				{
					mMessageLog.mSkillIdx++;
					mMessageLog.mMark_SkillChoice_Y = mMessageLog.mSkillIdx * 30 + 293;
				}
			}
			MessageLog.mMark_SkillChoice = "▶";
        }

		/// <summary>
		/// The main menu keeps one of mAttack, mSkill, mDefense and mEscape true. Up and Down move
		/// that flag and the arrow by 30 px and stop at the first and last entries.
		/// </summary>
		void BattleMotion(Keys keyValue)
        {
			if (keyValue == Keys.Return)
			{
				if (MessageLog.mAttack) //攻撃が選択されていたら
				{
					MessageLog.mEnemyChoice = true;
					mMessageLog.mEnemyIdx = 0; //タゲにする敵を一番初めに上げる
					mMessageLog.mSkillIdx = -1;
					//-1になっているのは選択したのが「攻撃」か「スキル」かを判別するため
				}
				else if (MessageLog.mSkill) //「スキル」が選択されていたら
				{
					mMessageLog.mMark_SkillChoice_Y = 293;
					MessageLog.mSkillChoice = true;
					mMessageLog.mSkillIdx = 0;
				}
				else if (MessageLog.mDefense) //「防御」が選択されていたら
				{
					// If the last-targeted enemy is dead, EnemyArrayNumber is pointed at the first
					// living one.
					if (mEnemy[EnemyArrayNumber].mHP == 0)
					{
						mMessageLog.mEnemyIdx = 0;
						EnemyArrayNumber = mMessageLog.enemyidx[mMessageLog.mEnemyIdx];
					}

					MessageLog.mMark_Y = 393;
					MessageLog.mDefense = false;
					MessageLog.mAttack = true;
					mPlayer.mDefense = true;
					mPlayer.DefenseTurn = 0; //防御のたびに2ターン数え直す
					TimerProgram.mMarkAnime = false;
					// Defending uses up the turn without attacking and passes it straight to the
					// enemy.
					PlayerTurn = false;
				}
				else if (MessageLog.mEscape) //「逃げる」が選択されていたら
				{
					Result.Escape = true;
					TimerProgram.mReturnTitle = true;
				}
			}
			if (keyValue == Keys.Up)
			{
				if (MessageLog.mSkill)
				{
					MessageLog.mSkill = false;
					MessageLog.mAttack = true;
					MessageLog.mMark_Y -= 30;
				}
				else if (MessageLog.mDefense)
				{
					MessageLog.mDefense = false;
					MessageLog.mSkill = true;
					MessageLog.mMark_Y -= 30;
				}
				else if (MessageLog.mEscape)
				{
					MessageLog.mEscape = false;
					MessageLog.mDefense = true;
					MessageLog.mMark_Y -= 30;
				}
			}
			if (keyValue == Keys.Down)
			{
				if (MessageLog.mAttack)
				{
					MessageLog.mAttack = false;
					MessageLog.mSkill = true;
					MessageLog.mMark_Y += 30;
				}
				else if (MessageLog.mSkill)
				{
					MessageLog.mSkill = false;
					MessageLog.mDefense = true;
					MessageLog.mMark_Y += 30;
				}
				else if (MessageLog.mDefense)
				{
					MessageLog.mDefense = false;
					MessageLog.mEscape = true;
					MessageLog.mMark_Y += 30;
				}
			}
			MessageLog.mMark = "▶";
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			if (Title) //タイトル表示
            {
				foreach (IDraw mIDraw in mTitleDraw)
					mIDraw.draw(g);
			}

			else if(Battle) //戦闘画面表示
            {
				foreach (IDraw mIDraw in mBattleDraw)
					mIDraw.draw(g);
			}
		}
		public static void Main()
		{
			Application.Run(new Program());
		}
	}
}
