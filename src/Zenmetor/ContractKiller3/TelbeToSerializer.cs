/*
 * Wraps the JSON codec so failures are logged rather than thrown. Deserialize returns the type's
 * default for null, empty or undecodable text. Serialize returns the encoder's text, or null if it
 * threw, and logs when the result is null or empty.
 */
using System;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3
{
	public static class TelbeToSerializer
    {
        public static T Deserialize<T>(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    T result = JSONCodec.Decode<T>(data);
                    return result;
                }
                catch (Exception e)
                {
                    LoggerSingleton<AppLogger>.Error(e.ToString());
                }
                // Reached only after a caught exception, since a successful decode returns above;
                // it logs the target type and the raw data.
                LoggerSingleton<AppLogger>.Error("Deserialize() failed to deserialize {0}, data: {1}", typeof(T), data);
            }
            return default(T);
        }

        public static string Serialize<T>(T t)
        {
            string result = null;
            try
            {
                result = JSONCodec.Encode(t, true);
            }
            catch (Exception e)
            {
                LoggerSingleton<AppLogger>.Error(e.ToString());
            }

            if (string.IsNullOrEmpty(result))
            {
                LoggerSingleton<AppLogger>.Error("Serialize() failed to serialize {0}", typeof(T));
            }
            return result;
        }
	}
}
