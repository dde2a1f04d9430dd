// Stand-in for the Windows Installer COM type library: types to compile against, with only the
// members the MSI check calls. Nothing here implements them, since no installer runs here.
namespace WindowsInstaller
{
    /// <summary>
    /// C# cannot declare COM indexed properties, so each is a property whose type has the indexer.
    /// </summary>
    public interface Installer
    {
        RelatedProductsTable RelatedProducts { get; }

        ProductInfoTable ProductInfo { get; }

        ProductStateTable ProductState { get; }
    }

    public interface RelatedProductsTable
    {
        StringList this[string upgradeCode] { get; }
    }

    public interface ProductInfoTable
    {
        string this[string product, string attribute] { get; }
    }

    public interface ProductStateTable
    {
        MsiInstallState this[string product] { get; }
    }

    public interface StringList
    {
        int Count { get; }

        string this[int index] { get; }
    }

    public enum MsiInstallState
    {
    }
}
