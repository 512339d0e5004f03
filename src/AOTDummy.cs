/*
 * Dummy only declares a Dictionary<int, SSChunkData<IList>> local and nothing else.
 */
using System.Collections.Generic;
using System.Collections;

public class AOTDummy
{
	public static void Dummy ()
	{
        Dictionary<int, SSChunkData<IList>> ui;

    }

    public AOTDummy()
    {
    }
}
