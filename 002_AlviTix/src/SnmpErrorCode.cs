namespace AlviTix
{
    public enum SnmpErrorCode
    {
        NoError,
        UnexpectedError,
        NoResponce,
        WrongUserOrPassword,
        DiscoveryFail,
        GetFail,
        SetFail,
        ResponceCheckFail
    }
}
