namespace GARSALIX.Services
{
    // Closes the app; the platform hands its implementation in through DependencyService.
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
