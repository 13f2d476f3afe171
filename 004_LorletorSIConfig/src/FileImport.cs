/*
 * Base for file importers: subclasses supply a display name, a file filter and Import, which turns
 * a file path into a site; ToString returns Name.
 */
namespace Lorletor.SI.Config
{
    public abstract class FileImport
    {
        protected readonly string mCompany;
        protected readonly string mProduct;

        public abstract string Name { get; }
        public abstract string FileFilter { get; }

        public abstract SISettings.Site Import (string path);

        public FileImport (string company, string product)
        {
            mCompany = company;
            mProduct = product;
        }

        public override string ToString ()
        {
            return Name;
        }
    }
}
