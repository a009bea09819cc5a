// NGUI replacement: UI2DSprite, a widget showing a Unity sprite (colour and alpha are what the game sets).
public class UI2DSprite : UIBasicSprite
{
}
