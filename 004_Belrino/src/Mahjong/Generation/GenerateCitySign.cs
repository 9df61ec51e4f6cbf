/*
 * A GenerateCity subclass that adds no members of its own.
 */
namespace Belrino.Mahjong.Generation
{
    public class GenerateCitySign : GenerateCity
    {
    }
}
