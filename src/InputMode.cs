/*
 * The touch control scheme. Its value indexes IWGameManager.PlayerInput and the input toggles,
 * whose tags give the other values.
 */
public enum InputMode
{
	eTilt = 0
}
