namespace SymeMex.UI
{
    public partial class HybridWebViewRenderer
    {
        /// <summary>
        /// Undoes Bind for an element this renderer no longer shows, so its requests stop reaching this renderer.
        /// </summary>
        private void Unbind(HybridWebView element)
        {
            element.RunJavaScriptRequested = null;
            element.LoadHtmlRequested = null;
            element.ReloadRequested = null;
        }
    }
}
