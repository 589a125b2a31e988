/// <summary>
/// 工具方法
/// </summary>
public static class UtilTools
{
    /// <summary>
    /// Any text that isn't a valid long, null included, gives defaultValue.
    /// </summary>
    public static long LongParse(string text, long defaultValue)
    {
        return long.TryParse(text, out long value) ? value : defaultValue;
    }
}
