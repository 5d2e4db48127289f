namespace Module.Utility
{
    /// <summary>
    /// Member names differ only by case, so look them up case-sensitively. Unknown is last and
    /// catches any unrecognised token. The byte base keeps all values under 256; adding members
    /// shifts nothing before unknown.
    /// </summary>
    public enum HmsType : byte
    {
        ///<summary>
        ///Hour (as specified by -), lower case means ’h’,  one digit with 12/24 hour clock.
        ///</summary>
        Hour,
        ///<summary>
        ///Hour (as specified by -), upper case means ’H’, two digits with 12/24 hour clock
        ///</summary>
        HHour,
        ///<summary>
        ///Hour (as specified by -), lower case means ’h’, one digit with no padding.
        ///</summary>
        hour,
        ///<summary>
        ///hhour: Hour (as specified by -), upper case means ’H’, two digits with no padding.
        ///</summary>
        hhour,
        ///<summary>
        ///Minute, upper case means ’M’, one or two digits with no padding.
        ///</summary>
        minute,
        ///<summary>
        ///mminute: Minute, lower case means ’m’, two digits with padding.
        ///</summary>
        mminute,
        ///<summary>
        ///second, upper case means ’S’, one or two digits with no padding.
        ///</summary>
        second,
        ///<summary>
        ///ssecond: second,  lower case means ’s’, two digits with padding.
        ///</summary>
        ssecond,
        ///<summary>
        ///t,  one upper case character
        ///</summary>
        t,
        ///<summary>
        ///tt, two upper case characters
        /// </summary>
        tt,
        unknown
    }
}
