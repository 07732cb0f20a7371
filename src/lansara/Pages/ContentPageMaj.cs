/*
 * Abstract base for content pages whose subclasses must implement terminate(id, status).
 */
using System.Net.Http;
using Xamarin.Forms;

namespace lansara.Pages
{
    public abstract class ContentPageMaj : ContentPage
    {
        public abstract void terminate(int id, string status);
    }
}
