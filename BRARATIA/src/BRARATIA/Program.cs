namespace BRARATIA
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (BRARATIAApplication game = new BRARATIAApplication())
            {
                game.Run();
            }
        }
    }
#endif
}
