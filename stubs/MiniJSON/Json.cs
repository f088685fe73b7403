// Stand-in for MiniJSON: the game imports the namespace but calls nothing in it.
namespace MiniJSON
{
    public static class Json
    {
    }
}
