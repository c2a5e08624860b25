/*
 * Drives the battle's timed animations and the enemy turn from one tick method that other code
 * calls repeatedly. Each tm_Check counter counts ticks while its condition holds. When a counter
 * reaches its threshold, its block acts on the shared state in Program, MessageLog and Result,
 * then resets the counter. The blocks are checked before the counters are incremented, so a
 * counter that reaches its threshold is handled on the following tick. While EndTurn is set, every
 * counter except the return-to-title one stops.
 */
using System;

namespace RPGバトルシステム_
{
	class TimerProgram
	{
		public static Random r = new Random();
		public static int tm_Check0 = 0;    public static int tm_Check1 = 0;
		public static int tm_Check2 = 0;    public static int tm_Check3 = 0;
		/// <summary>
		/// Starting at 2, above their firing value of 1, these counters never trigger the flash
		/// blocks until something sets them back to 0 or lower.
		/// </summary>
		public static int tm_Check4 = 2;    public static int tm_Check5 = 2;
		public static int tm_Check6 = 0;
		public static int MarkNumber = 0;
		public static int mGiveDamage = 0;
		public static int mEnemyFlashNumber = 0;
		public static int mPlayerFlashNumber = 0;
		public static bool mEnemyFlashAnime = false;
		public static bool mPlayerFlashAnime = false;
		public static bool mMarkAnime = true;
		public static bool mAttackAnime = false;
		public static bool mAttackAnimeEnemy = false;
		public static bool mReturnTitle = false;

		//タイマー起動時に行われること

		public static void Timer_Tick()
		{
			// Every 4 ticks, blinks whichever cursor is active by toggling it between empty and
			// "▶": the enemy-choice cursor first, then the skill-choice cursor, otherwise the main
			// menu cursor.
			if(tm_Check0 == 4)
			{
				switch(MarkNumber)
				{
					case 0:
						if((MessageLog.mSkillChoice == false && MessageLog.mEnemyChoice == false))
						{
							MessageLog.mMark = "";
						}
						else if(MessageLog.mSkillChoice == true && MessageLog.mEnemyChoice == false)
						{
							MessageLog.mMark_SkillChoice = "";
						}
						else if(MessageLog.mEnemyChoice == true)
						{
							MessageLog.mMark_EnemyChoice = "";
						}
						MarkNumber = 1;
						break;
					case 1:
						if((MessageLog.mSkillChoice == false && MessageLog.mEnemyChoice == false))
						{
							MessageLog.mMark = "▶";
						}
						else if(MessageLog.mSkillChoice == true && MessageLog.mEnemyChoice == false)
						{
							MessageLog.mMark_SkillChoice = "▶";
						}
						else if(MessageLog.mEnemyChoice == true)
						{
							MessageLog.mMark_EnemyChoice = "▶";
						}
						MarkNumber = 0;
						break;
				}
				tm_Check0 = 0;
			}
			// Every 14 ticks of the enemy turn, the current enemy lunges and attacks. The lunge
			// offset is applied only once and is undone by the tm_Check3 block.
			if(tm_Check1 == 14)
			{
				if(Program.mEnemy[Program.EnemyArrayNumber].mHP > 0)
				{
					if(mAttackAnimeEnemy == false && Program.mEnemy[Program.EnemyArrayNumber].mExplosion == false)
					{
						Program.mEnemy[Program.EnemyArrayNumber].X -= 80;
						Program.mEnemy[Program.EnemyArrayNumber].Y += 30;
						mAttackAnimeEnemy = true;
					}
					if(Program.mEnemy[Program.EnemyArrayNumber].mExplosion == false)
					{
						// Next(-3,5) yields -3 through 4. A roll of -3 (1 in 8) is a miss for 0
						// damage. Otherwise the damage is mAtk-2 to mAtk+4, for example mAtk 10
						// and a roll of 2 give 12.
						mGiveDamage = r.Next(-3,5);
						if(mGiveDamage != -3)
						{
							mGiveDamage += Program.mEnemy[Program.EnemyArrayNumber].mAtk;
						}
						else
						{
							mGiveDamage = 0;
						}
						Program.mPlayer.Damage(mGiveDamage);
					}
					else
					{
						// An enemy with mExplosion set deals a fixed 500 damage instead. The flag
						// is then traded for the explosion image, so the next attack is normal.
						Program.mPlayer.Damage(500);
						Program.mEnemy[Program.EnemyArrayNumber].mExplosion = false;
						Program.mEnemy[Program.EnemyArrayNumber].mExplosionImage = true;
					}
				}
				else
				{
					// A defeated enemy hands the turn back to the player and restarts the cursor
					// blink.
					Program.PlayerTurn = true;
					mMarkAnime = true;
				}
				if(Program.mPlayer.mHP == 0)
				{
					Program.EndTurn = true;
				}
				tm_Check1 = 0;
			}
			if(tm_Check2 == 1)
			{
				// Alternate firings lunge the player forward and then back, so an attack lasts two
				// firings and ends by clearing PlayerAttack.
				if(mAttackAnime == false)
				{
					Program.mPlayer.X += 80;
					Program.mPlayer.Y -= 30;
					mAttackAnime = true;
				}
				else if(mAttackAnime == true)
				{
					Program.mPlayer.X -= 80;
					Program.mPlayer.Y += 30;
					Program.PlayerAttack = false;
					mAttackAnime = false;
				}
				tm_Check2 = 0;
			}
			if(tm_Check3 == 1)
			{
				// Because tm_Check3 counts only while mAttackAnimeEnemy is set, the enemy steps
				// back one tick after lunging.
				Program.mEnemy[Program.EnemyArrayNumber].X += 80;
				Program.mEnemy[Program.EnemyArrayNumber].Y -= 30;
				mAttackAnimeEnemy = false;
				tm_Check3 = 0;
			}
			if(tm_Check4 == 1)
			{
				// Alternates the enemy sprite between Image_S 0 and 1 for two full cycles. If the
				// enemy's HP is 0 after those cycles, it and its HP bar (mHPBar index + 1) are set
				// to 0, and the count moves to 3, which stops the counter. The return skips the
				// rest of this tick.
				if(mEnemyFlashAnime == false && (mEnemyFlashNumber < 2 || Program.mEnemy[Program.EnemyArrayNumber].mHP == 0))
				{
					if(mEnemyFlashNumber == 2)
					{
						Program.mEnemy[Program.EnemyArrayNumber].Image_S = 0;
						Program.mHPBar[Program.EnemyArrayNumber + 1].Image_S = 0;
						mEnemyFlashNumber += 1;
						tm_Check4 = 0;
						return;
					}
					else
					{
						Program.mEnemy[Program.EnemyArrayNumber].Image_S = 0;
						mEnemyFlashAnime = true;
					}
				}
				else if(mEnemyFlashAnime == true && mEnemyFlashNumber < 2)
				{
					Program.mEnemy[Program.EnemyArrayNumber].Image_S = 1;
					mEnemyFlashAnime = false;
					mEnemyFlashNumber += 1;
				}
				tm_Check4 = 0;
			}
			if(tm_Check5 == 1)
			{
				if(mPlayerFlashAnime == false && mPlayerFlashNumber < 2)
				{
					Program.mPlayer.Image_S = 0;
					mPlayerFlashAnime = true;
				}
				else if(mPlayerFlashAnime == true && mPlayerFlashNumber < 2)
				{
					Program.mPlayer.Image_S = 1;
					mPlayerFlashAnime = false;
					mPlayerFlashNumber += 1;
					if(mPlayerFlashNumber == 2)
					{
						Program.PlayerTurn = true;
						Program.mEnemy[0].mExplosionImage = false;
						mMarkAnime = true;
					}
				}
				tm_Check5 = 0;
			}
			if(tm_Check6 == 30)
			{
				// After 30 ticks of mReturnTitle, restores all stats and menu state and goes back
				// to the title.
				Result.Win = false;
				Result.Lose = false;
				Result.Escape = false;
				
				Program.mPlayer.mHP = Program.mPlayer.mMHP;
				Program.mPlayer.mMP = Program.mPlayer.mMMP;
				for(int i = 0;i < Program.mEnemy.Length;i++)
				{
					Program.mEnemy[i].mHP = Program.mEnemy[i].mMHP;
					Program.mEnemy[i].mMP = 0;
					Program.mEnemy[i].mExplosion = false;
					Program.mHPBar[i+1].BarHPupdate(Program.mEnemy[i].mHP,Program.mEnemy[i].mMP);
				}
				Program.mHPBar[0].BarHPupdate(Program.mPlayer.mHP,Program.mPlayer.mMP);
				
				// Assumes the enemy and HP bar entries sit at index 2 onward. A shorter list makes
				// RemoveRange throw.
				Program.mBattleDraw.RemoveRange(2,Program.mEnemy.Length + Program.mHPBar.Length);
				
				MessageLog.mAttack = true;
				MessageLog.mDefense = false;
				MessageLog.mEscape = false;
				MessageLog.mMark_Y = 393;
				
				Program.EnemyArrayNumber = 0; //次の戦闘は敵の数が減ることがある
				Program.EndTurn = false;
				Program.Title = true;
				mReturnTitle = false;
				tm_Check6 = 0;
			}
			if(mMarkAnime == true && Program.EndTurn == false)
			{
				tm_Check0 += 1;
			}
			if(Program.PlayerTurn == false && Program.EndTurn == false)
			{
				tm_Check1 += 1;
			}
			if(Program.PlayerAttack == true && Program.EndTurn == false)
			{
				tm_Check2 += 1;
			}
			if(Program.PlayerTurn == false && mAttackAnimeEnemy == true && Program.EndTurn == false)
			{
				tm_Check3 += 1;
			}
			if(mEnemyFlashNumber <= 2 && Program.EndTurn == false)
			{
				tm_Check4 += 1;
			}
			if(mPlayerFlashNumber < 2 && Program.EndTurn == false)
			{
				tm_Check5 += 1;
			}
			if(mReturnTitle == true)
			{
				tm_Check6 += 1;
			}
		}
	}
}
