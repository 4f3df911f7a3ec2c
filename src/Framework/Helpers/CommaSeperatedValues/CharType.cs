namespace Pelsara.Framework.Helpers.CommaSeperatedValues
{
    /// <summary>
    ///   Character type for CSV parsing
    /// </summary>
    public enum CharType
    {
        /// <summary>
        ///   Normal character, eg: A
        /// </summary>
        Normal,

        /// <summary>
        ///   Character that is used to seperate row, eg: LF, CR
        /// </summary>
        Seperator,

        /// <summary>
        ///   Encapsulation character, eg: "
        /// </summary>
        Encapsulation
    }
}
