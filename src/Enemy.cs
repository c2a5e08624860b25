/*
 * Keeps the enemy's battle state in static fields shared across the program. Damage lowers HP,
 * flags a win at zero, charges MP by 15 per hit, arms the self-destruct flag when MP fills,
 * refreshes both HP bars, then takes the turn from the player unless the battle is decided. draw
 * paints the sprite, plus an explosion overlay when flagged, outside the title screen.
 */
using System.Drawing;

namespace RPGバトルシステム_
{
  class Enemy : IDraw
  {
    //パラメータ
    public static int mHP;		//体力
    public static int mMHP = 500;	//体力Max

    public static int mMP = 0;		//魔力
    public static int mMMP = 100;	//魔力Max

    public static int mAtk;		//攻撃力

    public static int DefenseTurn = 0;	//防御は2ターン

    //強化処理に関する変数
    public static bool mExplosion = false;	//自爆フラグ

    //描く処理に関する変数
    public static int Image_X = 615;	//X座標
    public static int Image_Y = 65;	//Y座標
    public static int Image_S = 1;	//サイズ

    //防御に関する変数
    public static bool mDefense = false;//防御->ON/OFF判定

    //エフェクト
    public static bool mExplosionImage = false;

    //--------------------------------------------
    //コンストラクタ
    //--------------------------------------------
    public Enemy()
    {
      mHP = mMHP; //500
      mAtk = 10;
    }

    //--------------------------------------------
    //エネミーダメージ判定
    //--------------------------------------------
    public static void Damage(int _damage)
    {
      mHP -= _damage;
      if (mHP <= 0)
      {
        //バグ防止 0以下になると２重でメッセージが出る
        mHP = 0;
        Result.Win = true;
        TimerProgram.mReturnTitle = true;
      }
      if (!(mMP >= mMMP))
      {
        // Starting from 0, the seventh hit gives 90 + 15 = 105, which is clamped to 100, trips the
        // self-destruct check below and empties MP.
        mMP += 15;
        if (mMP >= mMMP)
        {
          mMP = mMMP;
        }
      }

      Program.mHPBar[0].BarHPupdate(Player.mHP, Player.mMP);
      Program.mHPBar[1].BarHPupdate(mHP, mMP);

      if (mMP == mMMP)
      {
        mExplosion = true;
        mMP = 0;
      }

      //勝敗が決まるまでの間
      if (!Result.Win && !Result.Lose)
      {
        //プレイヤー行動権
        Program.PlayerTurn = false;
      }
    }

    //--------------------------------------------
    //描画処理
    //--------------------------------------------
    public void draw(Graphics g)
    {
      if (!Program.Title)
      {
        //画像の描画
        g.DrawImage(Resource.CharaBM[0], Image_X, Image_Y, 125 * Image_S, 125 * Image_S);

        //自爆用画像
        if (mExplosionImage)
        {
          // Drawn after the sprite so it sits on top, offset 500 left and 200 up.
          g.DrawImage(Resource.bm[1], Image_X - 500, Image_Y - 200, 800, 700);
        }
      }
    }
  }
}
