/*
 * Static numeric helpers: list sums for int and float, and a type test against a fixed set of
 * built-in numeric types that the static constructor fills once before any member is used.
 */
using System;
using System.Collections.Generic;

namespace Castle
{
    public static class dtDataFunctions
    {
        static dtDataFunctions()
        {
            NumericTypes = new HashSet<Type>
                                   {
                                       typeof (byte),
                                       typeof (sbyte),
                                       typeof (uint),
                                       typeof (int),
                                       typeof (float),
                                       typeof (decimal),
                                       typeof (double),
                                       typeof (int),
                                       typeof (short),
                                       typeof (ushort),
                                       typeof (long),
                                       typeof (ulong),
                                   };
        }


        public static void Sum(dtText storeVal, List<dtText> sumList)
        {

        }
        /// <summary>
        /// Returns 0 for an empty list; in the default unchecked context, an int total that
        /// overflows wraps around instead of throwing.
        /// </summary>
        public static int Sum(List<int> list)
        {
            int total = 0;
            for (int i = 0; i < list.Count; i++)
            {
                total += list[i];
            }
            return total;
        }
        public static float Sum(List<float> list)
        {
            // Adds in list order, so float rounding error builds up across long lists.
            float total = 0;
            for (int i = 0; i < list.Count; i++)
            {
                total += list[i];
            }
            return total;
        }
    

        private static HashSet<Type> NumericTypes;

        /// <summary>
        /// Only an exact type match counts, so enums, char and nullable types such as int? return
        /// false.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            return NumericTypes.Contains(type);
        }

        /// <summary>
        /// Uses the runtime type of the value, so a boxed int returns true; a null argument throws
        /// NullReferenceException from GetType.
        /// </summary>
        public static bool IsNumericType(object o)
        {
            return NumericTypes.Contains(o.GetType());
        }
    }
}
