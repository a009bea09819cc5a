// Sent to the server as a number.
public enum CardAmplificationType
{
}
