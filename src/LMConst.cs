/// <summary>
/// Holds localization key strings as constants, each value equal to its name.
/// </summary>
public static class LMConst
{
	public const string CHRDIALOG_ATK = "CHRDIALOG_ATK";
	public const string CHRDIALOG_HP = "CHRDIALOG_HP";
	public const string CHRDIALOG_REV = "CHRDIALOG_REV";
	public const string CHRDIALOG_SKILL_LV = "CHRDIALOG_SKILL_LV";
	public const string DIALOG_CONFIRM_SELL = "DIALOG_CONFIRM_SELL";
	public const string DIALOG_MULTI_EVOLVE = "DIALOG_MULTI_EVOLVE";
	/// <summary>
	/// Differs by one letter from DIALOG_MULTI_EVOLVE; lookups match exactly, so each constant
	/// finds only its own row.
	/// </summary>
	public const string DIALOG_MUTI_EVOLVE = "DIALOG_MUTI_EVOLVE";
	public const string DIALOG_SELECT_CARD = "DIALOG_SELECT_CARD";
	public const string DIALOG_SELL_WARN = "DIALOG_SELL_WARN";
	public const string DIALOG_UPGRADE_NOCARDSELL = "DIALOG_UPGRADE_NOCARDSELL";
	public const string DIALOG_UPGRADE_NOMATERIAL = "DIALOG_UPGRADE_NOMATERIAL";
	public const string ERROR_CARD_NOT_MAX = "ERROR_CARD_NOT_MAX";
	public const string ERROR_NT_ENOUGH_COIN = "ERROR_NT_ENOUGH_COIN";
	public const string ERROR_NT_ENOUGH_MATERIAL = "ERROR_NT_ENOUGH_MATERIAL";
	public const string LABEL_AMPLIFYPOINT = "LABEL_AMPLIFYPOINT";
	public const string LABEL_AMPLIFY_SELECT = "LABEL_AMPLIFY_SELECT";
	public const string LABEL_BESTIARY = "LABEL_BESTIARY";
	public const string LABEL_COST = "LABEL_COST";
	public const string LABEL_ENHANCEMENT = "LABEL_ENHANCEMENT";
	public const string LABEL_ENHANCE_INCEXP = "LABEL_ENHANCE_INCEXP";
	public const string LABEL_EVOLUTION = "LABEL_EVOLUTION";
	public const string LABEL_EVOLVE = "LABEL_EVOLVE";
	public const string LABEL_EVOLVE_COMPOUND = "LABEL_EVOLVE_COMPOUND";
	public const string LABEL_HERO = "LABEL_HERO";
	public const string LABEL_HEROES = "LABEL_HEROES";
	public const string LABEL_MAX = "LABEL_MAX";
	public const string LABEL_OK = "LABEL_OK";
	public const string LABEL_OWN = "LABEL_OWN";
	/// <summary>
	/// Dictionary lookups in LM are case-sensitive, so the mixed case must match the table exactly.
	/// </summary>
	public const string LABEL_RACE_Upgrade = "LABEL_RACE_Upgrade";
	public const string LABEL_SELL = "LABEL_SELL";
}
