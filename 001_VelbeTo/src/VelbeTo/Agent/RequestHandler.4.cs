namespace VelbeTo.Agent
{
    public static partial class RequestHandler
    {
    }
}
