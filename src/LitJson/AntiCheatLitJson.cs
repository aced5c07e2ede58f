/*
 * Registers LitJson converters. A Type is written as its full name and read back with
 * Type.GetType. An ObscuredInt is written as a long and read from a long through an int cast. The
 * static constructor calls Register, and the registerd flag turns later calls into no-ops.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace LitJson
{
    public static class AntiCheatLitJson
    {
        static bool registerd = false;

        public static void Register()
        {
            if (registerd) return;

            registerd = true;

            // regiter for Type
            JsonMapper.RegisterExporter<Type>((v, w) => {
                w.Write(v.FullName);
            });
            JsonMapper.RegisterImporter<String, Type>(s => Type.GetType(s));

            // ObscuredInt
            Action<ObscuredInt, JsonWriter> writeObscuredInt = (v, w) => {
                w.Write((long)((int)v));
			};

			// The long is narrowed to int, so JSON numbers outside int range wrap instead of
			// failing.
			ImporterFunc<long, ObscuredInt> long2obs = (value) => {
				return (ObscuredInt)((int)value);
			};

            JsonMapper.RegisterImporter((ImporterFunc<long, ObscuredInt>)long2obs);
			
			JsonMapper.RegisterExporter<ObscuredInt>((v, w) => {
                writeObscuredInt(v, w);
            });
        }

        static AntiCheatLitJson()
        {
            Register();
        }

		public static ObscuredInt long2obs(long value) {
			return (ObscuredInt)((int)value);
		}
    }
}
