using System.Drawing;

namespace RPGバトルシステム_
{
  /// <summary>
  /// Player state is static, so every Player instance shares one set of values and each constructor
  /// call resets them.
  /// </summary>
  class Player : IDraw
  {
    //パラメータ
    public static int mHP;	//	体力
    public static int mMHP = 100;	//	体力(最大)

    public static int mMP;	//	魔力
    public static int mMMP = 100;	//	魔力(最大)

    public static int mAtk;	//	攻撃力値

    public static int mAtk_Skill_1;	//攻撃力スキル_v1
    public static int mAtk_Skill_2;	//攻撃力スキル_v2
    public static int mAtk_Skill_3;	//攻撃力スキル_v3
    public static int mAtk_Skill_Deathblow;	//攻撃力スキル_必殺技

    public static int DefenseTurn = 0;	//防御は2ターン

    //描く処理に関する変数
    public static int Image_X = 150;	//X座標
    public static int Image_Y = 125;	//Y座標
    public static int Image_S = 1;		//サイズ

    //防御に関する変数
    public static bool mDefense = false;	//防御->ON/OFF判定

    public Player()
    {
      mHP = mMHP;
      mMP = mMMP;

      mAtk = 20;
      // With attack 20, skills come out as 20, 30, 40 and a deathblow of 100; the float cast
      // truncates toward zero.
      mAtk_Skill_1 = mAtk;
      mAtk_Skill_2 = (int)(mAtk * 1.5f);
      mAtk_Skill_3 = mAtk * 2;

      mAtk_Skill_Deathblow = mAtk * 5;
    }

    //--------------------------------------------
    //プレイヤーダメージ判定
    //--------------------------------------------
    public static void Damage(int _damage)
    {
      if (!mDefense)
      {
        //敵の攻撃力
        mHP -= _damage;
      }
      else
      {
        // Integer division rounds down, so a guarded hit of 15 costs 7 HP and a hit of 1 costs
        // nothing.
        mHP -= _damage / 2;	//防御の時のダメージ半減
        DefenseTurn++;
        // Guard ends on the second guarded hit, and the count starts again for a later guard.
        if (DefenseTurn == 2)
        {
          mDefense = false;
          DefenseTurn = 0;
        }
      }

      if (mHP <= 0)
      {
        //バグ防止 0以下になると２重でメッセージが出る
        mHP = 0;
        Result.Lose = true;
        TimerProgram.mReturnTitle = true;
      }

      // A zero-damage hit gives no magic; MP rises 5 per hit and is not clamped, so the max must
      // stay a multiple of 5.
      if (!(mMP >= mMMP) && _damage != 0)
      {
        mMP += 5;
      }

      //フラッシュをリセットする
      TimerProgram.mPlayerFlashNumber = 0;
      TimerProgram.tm_Check5 = -1;

      // Both bars are refreshed so the enemy bar also reflects any change made before this hit.
      Program.mHPBar[0].BarHPupdate(mHP, mMP);
      Program.mHPBar[1].BarHPupdate(Enemy.mHP, Enemy.mMP);
    }

    //--------------------------------------------
    //描画処理
    //--------------------------------------------
    public void draw(Graphics g)
    {
      if (!Program.Title)
      {
        //画像の描画
        g.DrawImage(Resource.
          CharaBM[3], Image_X, Image_Y, 196 * Image_S, 250 * Image_S);
      }
    }
  }

}
