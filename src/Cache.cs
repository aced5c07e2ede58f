/*
 * A process-wide key/value store backed by one static instance, created in the static constructor.
 * Values sit in a single string-keyed dictionary. The generic Set and Get can also nest values
 * under a context key whose entry is a Dictionary<string, T>, created on first use. Get, Exists
 * and Clear treat a null or empty key as absent.
 */
using System;
using System.Collections.Generic;

public class Cache
{
    static Cache instance;

    public Dictionary<string, System.Object> cache = new Dictionary<string, System.Object>();
    public Cache() { }
    static Cache()
    {
        instance = new Cache();
    }

    public static Dictionary<string, System.Object> GetCache()
    {
        return instance.cache;
    }

	public static System.Object Set(string key, System.Object data) {
		instance.cache[key] = data;
		return data;
	}

    /// <summary>
    /// With a context, the value goes into the Dictionary&lt;string, T&gt; stored under the context
    /// key, which is created only if no entry exists yet; without one, it is stored at the top
    /// level and overwrites any earlier value for that key.
    /// </summary>
    public static T Set<T>(string key, T data, string context = null)
    {
        if (String.IsNullOrEmpty(context))
        {
            instance.cache[key] = data;
        } else
        {
            if (!instance.cache.ContainsKey(context))
            {
                instance.cache[context] = new Dictionary<string, T>();                
            }
            var dictionary = instance.cache[context] as Dictionary<string, T>;
            dictionary[key] = data;
        }
        
        return data;
    }

    public static System.Object Get(string key)
    {
        return !String.IsNullOrEmpty(key) && instance.cache.ContainsKey(key) ? instance.cache[key] : null;
    }

    /// <summary>
    /// Returns default(T) for an empty key, a missing key, a missing context or a key missing from
    /// the context dictionary.
    /// </summary>
    public static T Get<T>(string key, string context= null)
    {

        if (String.IsNullOrEmpty(key)) return default(T);

        if (String.IsNullOrEmpty(context))
        {
            if (!instance.cache.ContainsKey(key)) return default(T);
            // A stored value of another type makes this cast throw.
            T ret = (T)instance.cache[key];
            return ret;
        } else
        {
            if (!instance.cache.ContainsKey(context)) return default(T);
            var dict = instance.cache[context] as Dictionary<string, T>;
            if (!dict.ContainsKey(key)) return default(T);

            T ret = dict[key];
            return ret;

        }
    }

	public static bool Exists(string key){
        return !String.IsNullOrEmpty(key) && instance.cache.ContainsKey(key);
	}

    /// <summary>
    /// Removes top-level entries only, so passing a context name drops its whole nested dictionary.
    /// </summary>
    public static void Clear(string key)
    {
        if (!String.IsNullOrEmpty(key) && instance.cache.ContainsKey(key))
        {
            instance.cache.Remove(key);
        }
    }

    /// <summary>
    /// Also drops every context dictionary.
    /// </summary>
    public static void Flush()
    {
        instance.cache.Clear();
    }
}
