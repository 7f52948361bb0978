// Stand-in for the Polyglot localization library: the shop scripts import its namespace and call
// nothing in it.
namespace Polyglot
{
    public static class Localization
    {
    }
}
