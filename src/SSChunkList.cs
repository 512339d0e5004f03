/*
 * Stores a sparse indexed sequence in fixed-size chunks held in a dictionary keyed by chunk
 * number, keeping at most a set number of chunks. Reads and writes both refresh a chunk's
 * timestamp. When a write needs a new chunk and the limit is reached, the least recently touched
 * chunk is cleared and reused under the new key. Reading a negative index or an index in an
 * unloaded chunk yields the default value, and the two scan methods treat a default value as the
 * end of a run.
 */
using System;
using System.Collections.Generic;

public class SSChunkData<T>
{
	public int _key;
	public DateTime _timestamp;
	public List<T> _chunk;
}

public class SSChunkList<T>
{
	private int _maxChunks;
	private int _chunkSize;
	private Dictionary<int, SSChunkData<T>> _data = new Dictionary<int, SSChunkData<T>>();

	public SSChunkList(int maxChunks, int chunkSize)
	{
		_maxChunks = maxChunks;
		_chunkSize = chunkSize;
	}

	public T this[int i]
	{
		get
		{
			if(i < 0)
				return default(T);
			// An index maps to a chunk number and a slot in it, e.g. chunkSize 100 and i = 250
			// give chunk 2, slot 50.
			int chunk = (i / _chunkSize);
			int index = (i % _chunkSize);
			if(_data.ContainsKey(chunk))
			{
				SSChunkData<T> data = _data[chunk];
				// Reads also refresh the timestamp, so frequently read chunks survive eviction.
				data._timestamp = DateTime.Now;
				return data._chunk[index];
			}
			else
			{
				return default(T);
			}
		}
		set
		{
			int chunk = (i / _chunkSize);
			int index = (i % _chunkSize);
			if(_data.ContainsKey(chunk))
			{
				SSChunkData<T> data = _data[chunk];
				data._timestamp = DateTime.Now;
				data._chunk[index] = value;
			}
			else
			{
				if(_data.Keys.Count < _maxChunks)
				{
					SSChunkData<T> data = new SSChunkData<T>();
					data._timestamp = DateTime.Now;
					data._chunk = new List<T>(_chunkSize);
					for(int j=0;j<_chunkSize;j++)
						data._chunk.Add(default(T));
					data._key = chunk;
					data._chunk[index] = value;
					_data.Add(chunk, data);
				}
				else
				{
					SSChunkData<T> minOne = null;
					int keyToRemove = 0;
					DateTime minDate = DateTime.MaxValue;
					// Linear scan for the oldest timestamp; the evicted chunk's list is reused
					// rather than reallocated.
					foreach(SSChunkData<T> csd in _data.Values)
					{
						if(csd._timestamp < minDate)
						{
							minOne = csd; 
							minDate = csd._timestamp;
						}
					}
					_data.Remove(minOne._key);
					minOne._key = chunk;
					minOne._timestamp = DateTime.Now;
					// Reset every slot so values from the evicted chunk don't show through under
					// the new key.
					for(int j=0;j<_chunkSize;j++)
						minOne._chunk[j] = default(T);
					minOne._chunk[index] = value;
					_data.Add(chunk, minOne);
				}
			}

		}
	}

	public int GetMaxIndex(int baseIndex)
	{
		int mI = baseIndex;
		while(true)
		{
			// A stored value equal to default(T) counts as a gap, as does an unloaded chunk.
			if(EqualityComparer<T>.Default.Equals(this[mI], default(T)))
				return mI -1;
			mI++;
		}
	}
	
	public int GetMinIndex(int baseIndex)
	{
		int mI = baseIndex;
		while(true)
		{
			// Stops at latest at index -1, which reads as default, so the result is at least 0.
			if(EqualityComparer<T>.Default.Equals(this[mI], default(T)))
				return mI +1;
			mI--;
		}
	}
}
