namespace GARSALIX.Services
{
    // A short message on the device; the platform hands its implementation in through DependencyService.
    public interface IMessage
    {
        void ShortAlert(string message);
    }
}
