namespace update
{
    public partial class App : System.Windows.Application
    {
    }
}
