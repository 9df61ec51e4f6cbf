// Stand-in for Opencoding's command namespaces (Opencoding.CommandHandlerSystem, Opencoding.Commandline). The game
// imports them but registers no console command, so each holds only an empty marker class.
namespace Opencoding.CommandHandlerSystem
{
    public static class CommandHandlers
    {
    }
}

namespace Opencoding.Commandline
{
    public static class CommandLineParser
    {
    }
}
