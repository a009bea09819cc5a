/*
 * Static store for battle-wide flags, fixed limits and per-character ratio tables. Init allocates
 * six-entry ratio tables, every entry 1, plus a five-entry attribute flag array; Destroy sets them
 * all back to null. Because of that, the accessors that index the tables need Init to have run.
 * Numeric state is kept in ProtectedTypes wrappers and read back through casts. The two boolean
 * properties store their value as 1 or 0 in such a wrapper.
 */
using UnityEngine;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class GlobalStatus
{
    /// <summary>
    /// These mode flags are plain statics that neither Init nor Destroy resets.
    /// </summary>
    public static bool OFFLINEMODE = false;
    public static bool KILLALLMODE = false;
    public static bool ENDGAMEMODE = false;
    public static bool GOTOBOSSMODE = false;
    
    /// <summary>
    /// Sets the length of every ratio table, so valid character indices run from 0 to 5.
    /// </summary>
    public const int PLAYERCHARCOUNT = 6;
    public const int NUMOFATTRIBUTE  = 5;
    public const int MAXENEMYPERSCENE = 4;
    public const int MAXPOSITIONINDEX = 5;
    public const int MAXHEALBALL = 4;

    public const float CAMPUNCHSTRENGTH = 0.8f;
    public const int MAXHEALLEVEL = 3;
    public const int MAXHEALCOUNT = 3;

    public const int PLAYERBUFFIDX = -1;
    public const int FLOORBUFFIDX = -2;
    public const int TUTORIAL_FLOORID = 1;

    /// <summary>
    /// Set once by static initialisation; Init does not reset this field, highestDamage,
    /// lowestDamage or BombDamage.
    /// </summary>
    public static ProtectedTypes.intProtected PreviousMaxComboChainCount = 0;





    /// <summary>
    /// Each ratio table is indexed by team slot. It is null before Init and after Destroy.
    /// </summary>
    public static ProtectedTypes.floatProtected[] BaseCharAttackRatioFactorFromLeader;
    public static ProtectedTypes.floatProtected[] BaseCharAttackRatioFactorFromPartner;

    public static ProtectedTypes.floatProtected[] CharHpRatioFactorFromLeader;
    public static ProtectedTypes.floatProtected[] CharHpRatioFactorFromPartner;

    public static ProtectedTypes.floatProtected[] CharRecoverRatioFactorFromLeader;
    public static ProtectedTypes.floatProtected[] CharRecoverRatioFactorFromPartner;

    /// <summary>
    /// Holds NUMOFATTRIBUTE entries, all false after Init.
    /// </summary>
    public static bool[] ContainAttributeAttack;

	// for bonus calculation
    public static ProtectedTypes.intProtected highestDamage;
    public static ProtectedTypes.intProtected lowestDamage;

    public static ProtectedTypes.intProtected BombDamage = 2000;






    private static ProtectedTypes.intProtected _TOWER_ASYNC_MERGE = 0;
    private static ProtectedTypes.intProtected _IS_LIMITED_COMBO_ATTACK_RATIO = 0;

    /// <summary>
    /// Returns the stored factor cast to float. It throws when called before Init, or when idx is
    /// outside 0 to 5.
    /// </summary>
    public static float GetCharPowerFactorFromLeader(
        int idx, 
        bool isFever = false)
    {
        float power = (float) GlobalStatus.BaseCharAttackRatioFactorFromLeader[idx];
        return power;
    }

    public static float GetCharPowerFactorFromPartner(
        int idx, 
        bool isFever)
    {
        float power = (float) GlobalStatus.BaseCharAttackRatioFactorFromPartner[idx];
        return power;
    }


    /// <summary>
    /// Each call builds new arrays, so a table reference kept from before the call still holds the
    /// old values.
    /// </summary>
    public static void Init()
    {

        GlobalStatus.BaseCharAttackRatioFactorFromLeader = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};
        GlobalStatus.BaseCharAttackRatioFactorFromPartner = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};

        GlobalStatus.CharHpRatioFactorFromLeader = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};
        GlobalStatus.CharHpRatioFactorFromPartner = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};

        GlobalStatus.CharRecoverRatioFactorFromLeader = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};
        GlobalStatus.CharRecoverRatioFactorFromPartner = 
            new ProtectedTypes.floatProtected[PLAYERCHARCOUNT] {1f, 1f, 1f, 1f, 1f, 1f};

        GlobalStatus.ContainAttributeAttack = new bool[NUMOFATTRIBUTE];
    }

    /// <summary>
    /// After this, the factor accessors throw until Init is called again.
    /// </summary>
    public static void Destroy()
    {
        if(GlobalStatus.BaseCharAttackRatioFactorFromLeader != null)
        {
            GlobalStatus.BaseCharAttackRatioFactorFromLeader = null;
        }
        if(GlobalStatus.BaseCharAttackRatioFactorFromPartner != null)
        {
            GlobalStatus.BaseCharAttackRatioFactorFromPartner = null;
        }
        if(GlobalStatus.CharHpRatioFactorFromLeader != null)
        {
            GlobalStatus.CharHpRatioFactorFromLeader = null;
        }
        if(GlobalStatus.CharHpRatioFactorFromPartner != null)
        {
            GlobalStatus.CharHpRatioFactorFromPartner = null;
        }
        if(GlobalStatus.CharRecoverRatioFactorFromLeader != null)
        {
            GlobalStatus.CharRecoverRatioFactorFromLeader = null;
        }
        if(GlobalStatus.CharRecoverRatioFactorFromPartner != null)
        {
            GlobalStatus.CharRecoverRatioFactorFromPartner = null;
        }
        if(GlobalStatus.ContainAttributeAttack != null)
        {
            GlobalStatus.ContainAttributeAttack = null;
        }
    }

    /// <summary>
    /// Any nonzero stored value reads as true, while the setter writes exactly 1 or 0.
    /// </summary>
    public static bool TOWER_ASYNC_MERGE
    {
        get
        {
            return GlobalStatus._TOWER_ASYNC_MERGE!=0;
        }
        set
        {
            GlobalStatus._TOWER_ASYNC_MERGE = value? 1: 0;
        }
    }

    public static bool IS_LIMITED_COMBO_ATTACK_RATIO
    {
        get
        {
            return GlobalStatus._IS_LIMITED_COMBO_ATTACK_RATIO!=0;
        }
        set
        {
            GlobalStatus._IS_LIMITED_COMBO_ATTACK_RATIO = value? 1: 0;
        }
    }
}
