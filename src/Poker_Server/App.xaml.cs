using System.Windows;
namespace Poker_Server
{
    public partial class App : Application
    {
    }
}
