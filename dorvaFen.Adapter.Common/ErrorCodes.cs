namespace dorvaFen.Adapter.Common
{
    /// <summary>
    /// Error codes carried in a ServiceFault; each constant holds its own code, and the matching
    /// text is the ErrorMessages resource of the same name.
    /// </summary>
    public static class ErrorCodes
    {
        public const string E00001 = "E00001";
        public const string E99002 = "E99002";
        public const string E99003 = "E99003";
        public const string E99005 = "E99005";
        public const string E99006 = "E99006";
        public const string E99011 = "E99011";
        public const string E99012 = "E99012";
        public const string E99013 = "E99013";
        public const string E99014 = "E99014";
        public const string E99015 = "E99015";
        public const string E99016 = "E99016";
        public const string E99017 = "E99017";
        public const string E99018 = "E99018";
        public const string E99022 = "E99022";
        public const string E99025 = "E99025";
        public const string E99027 = "E99027";
        public const string E99030 = "E99030";
        public const string E99033 = "E99033";
    }
}
