using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DataParser
{
    /// <summary>
    /// Calls two JTokens equal when their values under one property name are equal.
    /// </summary>
    public class EqualityComparerOneValue : IEqualityComparer<JToken>
    {
        //----------------------------------------
        private string name;
        public EqualityComparerOneValue(string name)
        {
            this.name = name;
        }

        //----------------------------------------
        public bool Equals(JToken x, JToken y)
        {
            return JToken.DeepEquals(x[name], y[name]);
        }

        //----------------------------------------
        public int GetHashCode(JToken obj)
        {
            return JToken.EqualityComparer.GetHashCode(obj[name]);
        }
    }
}
