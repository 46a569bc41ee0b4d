namespace Bravetec.Common.Core.Utils.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class EnumExtensions
    {
        /// <summary>
        /// Every declared value of the enum, in value order, including a zero member.
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
