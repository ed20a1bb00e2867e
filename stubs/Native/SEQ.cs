// Stand-in for the native SEQ plug-in: it only tracks whether it is open.
namespace SEQ
{
    public static class seq
    {
        public static bool IsOpened { get; private set; }

        public static void seq_open(int a, int b, int c)
        {
            IsOpened = true;
        }

        public static void seq_close()
        {
            IsOpened = false;
        }
    }
}
