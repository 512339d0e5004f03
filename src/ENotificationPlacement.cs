/*
 * Where SSNotification slides its messages in: from the top or the bottom of its panel.
 */
public enum ENotificationPlacement
{
	TOP,
	BOTTOM
}
