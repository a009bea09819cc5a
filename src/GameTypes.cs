// Zone names come from ((GameTypes)zoneId).ToString() (zones 0..8); no value is named in the code.
public enum GameTypes
{
}
