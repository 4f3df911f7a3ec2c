using UnityEngine;

namespace Pelsara.Framework.Attributes
{
    /// <summary>
    /// Inspector hint: the field is shown read-only while the named sibling field holds the given
    /// value. It has no effect at run time.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
        private readonly string conditionField;
        private readonly bool conditionValue;

        public ReadOnlyAttribute(string conditionField, bool conditionValue)
        {
            this.conditionField = conditionField;
            this.conditionValue = conditionValue;
        }
    }
}
