// Only sent to the server as a number; no value is named in the code.
public enum CardAmplificationType
{
}
