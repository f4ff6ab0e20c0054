/*
 * Keeps up to a fixed number of keyed objects and evicts the least recently used in batches.
 * Entries sit in an array walked by a cursor: Add writes at the cursor, evicting what is there,
 * and when the cursor runs off the end the array is sorted newest access first and the cursor
 * jumps back purgeAmount slots, so the next adds overwrite the stalest entries. Get moves a hit
 * found past the cursor into the cursor slot, shielding it from that batch. The dictionary gives
 * key lookup, and the removal callback hears of each eviction or delete.
 */
using System;

public class FCCacheMemory<T> where T : class
{
	private int 							_maxSize;
	private int 							_purgeAmount;
	private FCLRUCacheObject<T>[] 			_cache;
	private System.Collections.Generic.Dictionary<string, FCLRUCacheObject<T>> 	_cacheDict;
	private int 							_cacheIdx;
	private System.Action<T> 				_objectRemovedCallback;

	public event System.Action<string> 		_usageStarted;
	public event System.Action<string> 		_usageEnded;

	public FCCacheMemory(int maxSize, int purgeAmount, System.Action<T> objectRemovedCallback = null)
	{
		if (purgeAmount <= 0)
		{
			throw new System.InvalidOperationException("purgeAmount must be greater than 0");
		}
		if (maxSize <= 0)
		{
			throw new System.InvalidOperationException("maxSize must be greater than 0");
		}
		_cache = new FCLRUCacheObject<T>[maxSize];
		_cacheDict = new System.Collections.Generic.Dictionary<string, FCLRUCacheObject<T>>(maxSize);
		_maxSize = maxSize;
		_purgeAmount = purgeAmount;
		_objectRemovedCallback = objectRemovedCallback;
	}

	private void IncrementCacheIndex()
	{
		_cacheIdx++;
		if (_cacheIdx >= _maxSize)
		{
			System.Array.Sort(_cache, FCLRUCacheObject<T>.Sort);
			// Example: maxSize 10 and purgeAmount 3 leave the seven most recent in slots 0 to 6
			// and the cursor at 7, so slots 7, 8 and 9 are overwritten next.
			_cacheIdx = _maxSize - _purgeAmount;

			for (int i = 0; i < _maxSize; i++)
			{
				_cache[i]._idx = i;
			}
		}
	}

	public void Add(string key, T obj, string debug = null)
	{
		// Whatever entry already sits in the cursor slot is evicted, and the removal callback gets
		// its object; an entry deleted since (its key maybe added again) was removed already.
		FCLRUCacheObject<T> cacheObj = _cache[_cacheIdx];
		FCLRUCacheObject<T> current = null;
		if (cacheObj != null && _cacheDict.TryGetValue(cacheObj._key, out current) && current == cacheObj)
		{
			_cacheDict.Remove(cacheObj._key);
			if (_objectRemovedCallback != null)
			{
				_objectRemovedCallback(cacheObj._obj);
			}
		}

		FCLRUCacheObject<T> o = new FCLRUCacheObject<T>(key, obj, _cacheIdx);
		_cache[_cacheIdx] = o;
		o._idx = _cacheIdx;

		//increment
		IncrementCacheIndex();

		// The key must not already be cached, since Dictionary.Add throws on a duplicate.
		_cacheDict.Add(key, o);
	}

	public bool Access(string key)
	{
		return (Get(key) != null);
	}

	public T Get(string key)
	{
		FCLRUCacheObject<T> value = null;

		if (_cacheDict.TryGetValue(key, out value))
		{
			value.Access();

			// An entry past the cursor is still due for overwriting, so it trades slots with the
			// cursor entry and the cursor moves on; one before the cursor is safe until the next
			// sort.
			if (value._idx > _cacheIdx)
			{
				//swap
				FCLRUCacheObject<T> backItem = _cache[_cacheIdx];
				_cache[value._idx] = backItem;
				backItem._idx = value._idx;
				_cache[_cacheIdx] = value;
				value._idx = _cacheIdx;
				IncrementCacheIndex();
			}
			else if (value._idx == _cacheIdx)
			{
				//left alone
				IncrementCacheIndex();
			}
			else
			{
				//already was accessed
			}

			return value._obj;
		}
		return null;
	}

	/// <summary>
	/// Only the dictionary entry goes; the array slot keeps its object until the cursor reaches it,
	/// which is why Add checks identity before evicting.
	/// </summary>
	public void Delete(string key)
	{
		FCLRUCacheObject<T> value = null;

		if (_cacheDict.TryGetValue(key, out value))
		{
			//delete value
			_cacheDict.Remove(key);
			if (_objectRemovedCallback != null)
			{
				_objectRemovedCallback(value._obj);
			}
		}
	}

	public void UsageStarted(string usingName)
	{
		if (_usageStarted != null)
		{
			_usageStarted(usingName);
		}
	}

	public void UsageEnded(string usingName)
	{
		if (_usageEnded != null)
		{
			_usageEnded(usingName);
		}
	}
}

public class FCLRUCacheObject<T> where T : class
{
	public string _key;
	public System.DateTime _lastAccess;
	public T _obj;
	public int _idx;

	public FCLRUCacheObject(string key, T obj, int idx)
	{
		_key = key;
		_obj = obj;
		_lastAccess = System.DateTime.UtcNow;
		_idx = idx;
	}

	public void Access()
	{
		_lastAccess = System.DateTime.UtcNow;
	}

	public static int Sort(FCLRUCacheObject<T> a, FCLRUCacheObject<T> b)
	{
		if (a == null && b == null)
		{
			return 0;
		}
		if (a == null && b != null)
		{
			return -1;
		}
		if (b == null && a != null)
		{
			return 1;
		}
		return b._lastAccess.CompareTo(a._lastAccess);
	}
}
