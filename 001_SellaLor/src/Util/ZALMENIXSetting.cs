namespace SellaLor.Util
{
    // names of the app settings (GlobalFunction.ReadAppSetting keys) kept after login and group choice
    public static class ZALMENIXSetting
    {
        /// <summary>
        /// The members are the key names. Renaming one stops it finding values saved under the old
        /// name.
        /// </summary>
        public enum ZALMENIXKeyValue
        {
            zalmenix_id,
            IMEI,
            accesstoken,
            MyPhone,
            groupid
        }
    }
}
