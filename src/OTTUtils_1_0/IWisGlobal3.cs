/*
 * Key-addressed contract to set and get values and to invoke keyed actions with callbacks.
 */
using System;

namespace OTTUtils_1_0
{
	public interface IWisGlobal3
	{
		object WisSet(string key, object value);
		object WisGet(string key);
		object WisDo(string key, object arg, Action<object> cb);
	}
}
