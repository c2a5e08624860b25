/*
 * Drives the battle game without a window: a Program subclass sends keys and paints into an
 * off-screen 900x600 bitmap, and the timer is stopped so each test advances time by calling
 * Timer_Tick itself. Enemy randomness is pinned by a Random subclass placed in TimerProgram.r. The
 * game keeps its state in statics, so every test first returns to the title, forcing an escape if
 * a battle is unfinished. Start then retries battles until the wanted enemy count appears, and
 * tests press keys, tick through the enemy turn and check HP, MP, cursor and flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace RPGバトルシステム_
{
	/// <summary>
	/// フォームと同じく、キーは OnKeyDown に、タイマーは Timer_Tick に渡し、そのたびに描画する
	/// </summary>
	class Game : Program
	{
		public void Key(params Keys[] keys)
		{
			foreach (Keys k in keys)
			{
				OnKeyDown(new KeyEventArgs(k));
				// Drawing after every key mirrors a form repainting and runs OnPaint in each
				// state; the bitmap itself is thrown away.
				Draw().Dispose();
			}
		}

		public Bitmap Draw()
		{
			Bitmap bm = new Bitmap(900, 600);
			using (Graphics g = Graphics.FromImage(bm))
				OnPaint(new PaintEventArgs(g, ClientRectangle));
			return bm;
		}
	}

	/// <summary>
	/// 敵の攻撃の乱数を決める（4 なら攻撃力+4、-3 ならミス）
	/// </summary>
	class Roll : Random
	{
		public int Value = 4;
		/// <summary>
		/// Ignores the range and returns Value on every call, so the enemy's roll stays fixed until
		/// a test changes it.
		/// </summary>
		public override int Next(int min, int max) { return Value; }
	}

	// 状態が static なので、テストは一つのクラスで順に走る
	public class BattleTests
	{
		static Game game;
		static Roll roll = new Roll();

		static BattleTests()
		{
			game = new Game();
			// With tm stopped, Tick is the only way game time advances, so nothing runs between
			// assertions.
			Program.tm.Stop();
			TimerProgram.r = roll;
		}

		static void Tick()
		{
			TimerProgram.Timer_Tick();
			game.Draw().Dispose();
		}

		static void ToTitle()
		{
			// 前のテストが戦闘の途中で止まっていたら逃げたことにする
			if (!Program.Title && !TimerProgram.mReturnTitle)
			{
				MessageLog.mSkillChoice = MessageLog.mEnemyChoice = false;
				Result.Escape = TimerProgram.mReturnTitle = true;
			}
			// Up to 200 ticks allow for the return to the title; roll is then reset so each test
			// starts at +4.
			for (int i = 0; i < 200 && !(Program.Title && Program.PlayerTurn); i++)
				Tick();
			Assert.True(Program.Title && Program.PlayerTurn);
			roll.Value = 4;
		}

		static void Start(int count)
		{
			// The enemy count varies per battle, so up to 100 fresh battles are started and the
			// first with count enemies is kept.
			for (int i = 0; i < 100; i++)
			{
				ToTitle();
				game.Key(Keys.Space);
				if (Program.mEnemy.Length == count)
					return;
			}
			Assert.Fail("no battle of " + count);
		}

		static void EnemyTurn()
		{
			for (int i = 0; i < 100 && !Program.PlayerTurn; i++)
				Tick();
			Assert.True(Program.PlayerTurn);
		}

		[Fact]
		public void TitleShowsTheButton()
		{
			ToTitle();
			Assert.Equal(new Size(900, 600), game.ClientSize);
			using (Bitmap bm = game.Draw())
			{
				Assert.Equal(Color.White.ToArgb(), bm.GetPixel(598, 255).ToArgb());
				Assert.Equal(0, bm.GetPixel(100, 100).A);
			}
		}

		[Fact]
		public void KeyOnTitleStartsBattleFromDataFiles()
		{
			ToTitle();
			game.Key(Keys.Space);
			Assert.True(Program.Battle && !Program.Title);
			int n = Program.mEnemy.Length;
			Assert.InRange(n, 1, 3);
			foreach (Character e in Program.mEnemy)
			{
				Assert.Contains(e.mName, new[] { "スライム", "ゴースト" });
				Assert.InRange(e.mResImgNum, 0, 1);
				Assert.InRange(e.mLV, 1, 4);
				Assert.True(e.mMHP > 0 && e.mMMP > 0 && e.mAtk > 0 && e.off_X > 0 && e.off_Y > 0);
				Assert.Equal(e.mMHP, e.mHP);
			}
			// With n enemies the draw list holds 4 entries plus 2n+1 more, for example 9 with two
			// enemies; returning to the title must bring it back to 4.
			Assert.Equal(4 + n + n + 1, Program.mBattleDraw.Count);
			Assert.Equal(n, Program.mMessageLog.enemyidx.Count);
			ToTitle();
			Assert.Equal(4, Program.mBattleDraw.Count);
		}

		[Fact]
		public void ClickOnButtonStartsBattleAndNowhereElse()
		{
			ToTitle();
			// (100,100) is off the button and must leave the title; (400,270) starts a battle, and
			// a second click there must neither replace the enemies nor open enemy selection.
			game.mouse(game, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
			Assert.True(Program.Title);
			game.mouse(game, new MouseEventArgs(MouseButtons.Left, 1, 400, 270, 0));
			Assert.True(Program.Battle && !Program.Title);
			Character[] enemies = Program.mEnemy;
			game.mouse(game, new MouseEventArgs(MouseButtons.Left, 1, 400, 270, 0));
			Assert.Same(enemies, Program.mEnemy);
			Assert.False(MessageLog.mEnemyChoice);
		}

		[Fact]
		public void CursorAndCommandAgree()
		{
			Start(1);
			// Rows sit 30 px apart from 393 (attack) to 483 (escape), so the fourth Down and the
			// fourth Up press against the ends and the cursor stays.
			game.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Down);
			Assert.Equal(483, MessageLog.mMark_Y);
			Assert.True(MessageLog.mEscape);
			game.Key(Keys.Up, Keys.Up, Keys.Up, Keys.Up);
			Assert.Equal(393, MessageLog.mMark_Y);
			Assert.True(MessageLog.mAttack && !MessageLog.mSkill);
			game.Key(Keys.Down, Keys.Return);
			Assert.Equal(423, MessageLog.mMark_Y);
			Assert.True(MessageLog.mSkillChoice && !MessageLog.mEnemyChoice);
		}

		[Fact]
		public void NormalAttackHitsChosenEnemyAndItStrikesBack()
		{
			Start(2);
			Character target = Program.mEnemy[1];
			Program.mPlayer.mMP = 50;
			// Return picks attack, Down moves to the second enemy, and Return strikes it for 20.
			game.Key(Keys.Return, Keys.Down, Keys.Return);
			Assert.Equal(target.mMHP - 20, target.mHP);
			Assert.Equal(15, target.mMP);
			Assert.Equal(Program.mEnemy[0].mMHP, Program.mEnemy[0].mHP);
			Assert.False(Program.PlayerTurn);

			int x = Program.mPlayer.X;
			// The first tick steps the player 80 px forward; the loop waits for both sprites to
			// flash (Image_S 0) and for the player's turn.
			Tick();
			Assert.Equal(x + 80, Program.mPlayer.X);
			bool enemyFlash = false, playerFlash = false;
			for (int i = 0; i < 100 && !Program.PlayerTurn; i++)
			{
				Tick();
				enemyFlash |= target.Image_S == 0;
				playerFlash |= Program.mPlayer.Image_S == 0;
			}
			Assert.True(enemyFlash && playerFlash && Program.PlayerTurn);
			Assert.Equal(x, Program.mPlayer.X);
			// Player HP starts at 100 and roll 4 adds to the enemy's mAtk; the player's MP went
			// from 50 to 55 over the round.
			Assert.Equal(100 - target.mAtk - 4, Program.mPlayer.mHP);
			Assert.Equal(55, Program.mPlayer.mMP);

			// ミスなら HP も MP も変わらない
			roll.Value = -3;
			game.Key(Keys.Return, Keys.Return);
			Assert.Equal(Program.mEnemy[0].mMHP - 20, Program.mEnemy[0].mHP);
			EnemyTurn();
			Assert.Equal(100 - target.mAtk - 4, Program.mPlayer.mHP);
			Assert.Equal(55, Program.mPlayer.mMP);
		}

		[Fact]
		public void SkillsCostMpAndMenuComesBackToAttack()
		{
			Start(1);
			Character enemy = Program.mEnemy[0];
			game.Key(Keys.Down, Keys.Return);
			Assert.True(MessageLog.mSkillChoice);
			// MP が足りなければ決定しても何も起きない
			Program.mPlayer.mMP = 5;
			game.Key(Keys.Return);
			Assert.True(MessageLog.mSkillChoice && !MessageLog.mEnemyChoice);
			// やめる
			game.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Return);
			Assert.False(MessageLog.mSkillChoice);

			Program.mPlayer.mMP = 100;
			// Reopening skills puts the cursor on the first skill, which deals 30 and takes the
			// player's MP from 100 to 93.
			game.Key(Keys.Return);
			Assert.Equal(0, Program.mMessageLog.mSkillIdx);
			game.Key(Keys.Return);
			Assert.True(MessageLog.mEnemyChoice);
			game.Key(Keys.Return);
			Assert.Equal(enemy.mMHP - 30, enemy.mHP);
			Assert.Equal(93, Program.mPlayer.mMP);

			// スキルの後もメニューは通常攻撃に戻る
			EnemyTurn();
			game.Key(Keys.Up);
			Assert.Equal(393, MessageLog.mMark_Y);
			game.Key(Keys.Down, Keys.Return);
			Assert.True(MessageLog.mSkillChoice);
		}

		[Fact]
		public void EveryDefenseHalvesTheNextTwoHits()
		{
			Start(1);
			Character enemy = Program.mEnemy[0];
			// HP and max MP of 1000 keep the enemy alive and short of full MP, so six turns pass
			// without a win or self-destruct.
			enemy.mHP = enemy.mMHP = enemy.mMMP = 1000;
			int hit = enemy.mAtk + 4;
			// A defense halves that turn's hit and the next, then damage is full again; with mAtk
			// 10 the hit is 14 and the losses are 7, 7, 14.
			int[] expected = { hit / 2, hit / 2, hit };
			// A second round shows that defending works again after its effect has ended.
			for (int round = 0; round < 2; round++)
			{
				for (int i = 0; i < 3; i++)
				{
					int hp = Program.mPlayer.mHP;
					if (i == 0)
						game.Key(Keys.Down, Keys.Down, Keys.Return);
					else
						game.Key(Keys.Return, Keys.Return);
					Assert.False(Program.PlayerTurn);
					EnemyTurn();
					Assert.Equal(expected[i], hp - Program.mPlayer.mHP);
				}
			}
		}

		[Fact]
		public void EscapeGoesBackToTitle()
		{
			Start(1);
			game.Key(Keys.Down, Keys.Down, Keys.Down, Keys.Return);
			Assert.True(Result.Escape);
			for (int i = 0; i < 40 && !Program.Title; i++)
				Tick();
			Assert.True(Program.Title);
			Assert.False(Result.Escape);
		}

		[Fact]
		public void WinAndSelfDestructEndBattleAndRestore()
		{
			// 必殺技で全滅させて勝つ
			Start(1);
			// Down and Return open skills, two Downs reach the third skill, then Return chooses it
			// and Return chooses the enemy, which falls in one blow.
			game.Key(Keys.Down, Keys.Return, Keys.Down, Keys.Down, Keys.Return, Keys.Return);
			Assert.Equal(0, Program.mEnemy[0].mHP);
			Assert.True(Result.Win && Program.PlayerTurn);
			ToTitle();
			Assert.Equal(100, Program.mPlayer.mMP);

			// MP が満タンになった敵は自爆して負ける
			Start(1);
			Character enemy = Program.mEnemy[0];
			// Starting 15 below full MP with HP 1000, the enemy survives the attack and reaches
			// the state where mExplosion is set.
			enemy.mMP = enemy.mMMP - 15;
			enemy.mHP = 1000;
			game.Key(Keys.Return, Keys.Return);
			Assert.True(enemy.mExplosion);
			for (int i = 0; i < 20 && !Result.Lose; i++)
				Tick();
			Assert.True(Result.Lose && enemy.mExplosionImage);
			Assert.Equal(0, Program.mPlayer.mHP);
			ToTitle();
			// Returning to the title must restore the player's HP to 100.
			Assert.Equal(100, Program.mPlayer.mHP);
		}

		[Fact]
		public void FewerEnemiesAfterLaterTargetDoNotCrash()
		{
			Start(3);
			// Attacking the third enemy leaves EnemyArrayNumber at 2; then a one-enemy battle must
			// still complete an enemy turn after the player defends.
			game.Key(Keys.Return, Keys.Down, Keys.Down, Keys.Return);
			Assert.Equal(2, Program.EnemyArrayNumber);
			EnemyTurn();
			Start(1);
			for (int i = 0; i < 10; i++)
				Tick();
			game.Key(Keys.Down, Keys.Down, Keys.Return);
			EnemyTurn();
		}
	}
}
