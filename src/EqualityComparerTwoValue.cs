/*
 * Compares JTokens only by the values under two property names; any other properties are ignored.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DataParser
{
    /// <summary>
    /// Calls two JTokens equal when their values under both property names are equal.
    /// </summary>
    public class EqualityComparerTwoValue : IEqualityComparer<JToken>
    {
        //----------------------------------------
        private string name1;
        private string name2;
        public EqualityComparerTwoValue(string name1, string name2)
        {
            this.name1 = name1;
            this.name2 = name2;
        }

        //----------------------------------------
        public bool Equals(JToken x, JToken y)
        {
            return JToken.DeepEquals(x[name1], y[name1]) && JToken.DeepEquals(x[name2], y[name2]);
        }

        //----------------------------------------
        public int GetHashCode(JToken obj)
        {
            // XOR of the two hashes gives tokens that Equals calls equal the same hash; tokens
            // whose two values are swapped collide but still compare unequal.
            return JToken.EqualityComparer.GetHashCode(obj[name1]) ^ JToken.EqualityComparer.GetHashCode(obj[name2]);
        }
    }
}
