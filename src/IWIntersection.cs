/*
 * A crossing cell; subclasses extend its Start and Update.
 */
public class IWIntersection : IWCell
{
	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
}
