namespace SellaLor
{
    // implemented by the Android head
    public interface Toast
    {
        void Show(string message);
    }
}
