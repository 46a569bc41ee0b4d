namespace ZenreMex.Utils.Extensions
{
    /// <summary>
    /// A view that wants to know when it is taken off its page (see ViewExtensions).
    /// </summary>
    public interface IDetachAwareView
    {
        void OnDetachedFromRoot();
    }
}
