/*
 * Resolves ISource services through the Xamarin.Forms DependencyService, either returning them or
 * storing them into a caller's field.
 */
using Xamarin.Forms;

namespace WelvaDex.Data.Source
{
    public static class Factory
    {
        public static TService Instantiate<TService>() where TService : class, ISource
            => DependencyService.Resolve<TService>();

        public static void Instantiate<TService>(ref TService privateObject) where TService : class, ISource
            => privateObject = Instantiate<TService>();


        /// <summary>
        /// Resolves only while the field is null, then keeps returning that cached instance.
        /// </summary>
        public static TService ReturnInstance<TService>(ref TService privateObject) where TService : class, ISource
            => privateObject ?? (privateObject = Instantiate<TService>());
    }
}
