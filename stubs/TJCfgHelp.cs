// Stand-in for the ad SDK's remote configuration, a service that is not rebuilt here: it answers a
// static setting, true unless a caller sets it false.
public static class TJCfgHelp
{
    public static bool canShowAD = true;

    public static bool TJCfgCanShowAD() => canShowAD;
}
