// Stand-in for the CielaSpike thread-ninja library (namespace CielaSpike). SoomlaTraceback imports it but starts no
// background coroutine, so it holds only an empty marker class.
namespace CielaSpike
{
    public static class Ninja
    {
    }
}
