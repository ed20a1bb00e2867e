// Stand-in for the native SSNative plug-in: it only tracks whether it was set up.
public static class SSNative
{
    public static bool IsSetUp { get; private set; }

    public static void Setup()
    {
        IsSetUp = true;
    }
}
