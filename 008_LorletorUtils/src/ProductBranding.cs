/*
 * Describes how a product and its vendor are shown. ProductDetails supplies product logos and
 * texts. ProductBranding adds vendor logos, title and background images, with the product details
 * passed in through the constructor. Nested abstract subclasses fill in the vendor members from
 * embedded resources, and the Syleza variants change only logos and title on top of their base.
 * sLoad creates a branding by name through reflection.
 */
using System.Drawing;
using System.Reflection;
using System.IO;

namespace Lorletor.Utils
{
  public abstract class ProductDetails
  {
    public abstract Image ProductLogo256 { get; }
    public abstract Image ProductLogo128 { get; }
    public abstract Image ProductLogo64 { get; }

    public abstract string ProductTitle { get; }
    public abstract string ProductDescription { get; }
  }

  public abstract class ProductBranding
  {
    public abstract Image CompanyLogoSmall { get; }
    public abstract Image CompanyLogoBig { get; }
    public abstract string CompanyTitle { get; }
    public abstract Image DropMenuBackImg { get; }
    public abstract Image ButtonMenuBackImg { get; }
    public abstract Image TopRightBackImg { get; }
    public abstract Image StatusBackImg { get; }

    /// <summary>
    /// Assigned only by the constructor, since the setter is private.
    /// </summary>
    public virtual ProductDetails Product { get; private set; }

    public ProductBranding(ProductDetails product)
    {
      Product = product;
    }

    /// <summary>
    /// The default passes the name through unchanged; the nested brandings override it the same
    /// way.
    /// </summary>
    public virtual string FormatPanel(string originalName, int type)
    {
      return originalName;
    }

    public string xGetAssemblyProduct()
    {
      // Reads the title attribute of the assembly holding this code, not of the caller's assembly.
      object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
      if(attributes.Length > 0)
      {
        AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
        if(titleAttribute.Title != "")
          return titleAttribute.Title;
      }
      // Falls back to the file name of that assembly when the title attribute is missing or empty.
      return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
    }

    public static ProductBranding sLoad(string name)
    {
      try
      {
        // Any exception during creation is swallowed and turns into a null result, so callers must
        // check for null.
        return Reflection.CreateObject<ProductBranding>(name);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Declared abstract although every abstract member is overridden, so only a further subclass
    /// can be created, and it must still pass ProductDetails to the base constructor.
    /// </summary>
    public abstract class Dallatia : ProductBranding
    {
      /// <summary>
      /// Read from resources once, when the type is first initialised; CompanyTitle returns this
      /// value.
      /// </summary>
      public static readonly string COMPANYTITLE = Properties.Resources.DallatiaName;

      public override Image CompanyLogoSmall { get { return Properties.Resources.eatonlogo84; } }
      public override Image CompanyLogoBig { get { return Properties.Resources.eatonlogo116; } }
      public override string CompanyTitle { get { return COMPANYTITLE; } }
      public override Image DropMenuBackImg { get { return Properties.Resources.menuback_blue; } }
      public override Image ButtonMenuBackImg { get { return Properties.Resources.menuback_grey; } }
      public override Image TopRightBackImg { get { return Properties.Resources.dallatia_toprightlogo_blank; } }
      public override Image StatusBackImg { get { return Properties.Resources.menuback_grey_statussmall; } }

      public Dallatia(ProductDetails pd)
        : base(pd)
      {
      }

      public override string FormatPanel(string originalName, int type)
      {
        return originalName;
      }
    }

    /// <summary>
    /// Mirrors Dallatia with its own images; the grey menu and status backgrounds are the same
    /// resources Dallatia uses.
    /// </summary>
    public abstract class Lorletor : ProductBranding
    {
      public static readonly string COMPANYTITLE = Properties.Resources.LorletorName;

      public override Image CompanyLogoSmall { get { return Properties.Resources.cooperlogo84; } }
      public override Image CompanyLogoBig { get { return Properties.Resources.cooperlogo116; } }
      public override string CompanyTitle { get { return COMPANYTITLE; } }
      public override Image DropMenuBackImg { get { return Properties.Resources.menuback_red; } }
      public override Image ButtonMenuBackImg { get { return Properties.Resources.menuback_grey; } }
      public override Image TopRightBackImg { get { return Properties.Resources.sm_toprightlogo_blank; } }
      public override Image StatusBackImg { get { return Properties.Resources.menuback_grey_statussmall; } }

      public Lorletor(ProductDetails pd)
        : base(pd)
      {
      }

      public override string FormatPanel(string originalName, int type)
      {
        return originalName;
      }
    }

    public abstract class SylezaDallatia : Dallatia
    {

      /// <summary>
      /// This hides Dallatia.COMPANYTITLE; code that reads the static field by the base class name
      /// still gets the base title.
      /// </summary>
      public static readonly string COMPANYTITLE = Properties.Resources.SylezaName;

      public override Image CompanyLogoSmall { get { return Properties.Resources.syleza; } }
      public override Image CompanyLogoBig { get { return Properties.Resources.sylezabig; } }
      public override string CompanyTitle { get { return COMPANYTITLE; } }

      /// <summary>
      /// Only the logos and title change here; the menu and status backgrounds come from Dallatia.
      /// </summary>
      public SylezaDallatia(ProductDetails pd)
        : base(pd)
      {
      }
    }

    public abstract class SylezaLorletor : Lorletor
    {
      /// <summary>
      /// Hides Lorletor.COMPANYTITLE; because CompanyTitle is overridden to read this field, the
      /// Syleza title is returned even through a Lorletor or ProductBranding reference.
      /// </summary>
      public static readonly string COMPANYTITLE = Properties.Resources.SylezaName;

      public override Image CompanyLogoSmall { get { return Properties.Resources.syleza; } }
      public override Image CompanyLogoBig { get { return Properties.Resources.sylezabig; } }
      public override string CompanyTitle { get { return COMPANYTITLE; } }

      /// <summary>
      /// Only the logos and title change here; the menu and status backgrounds come from Lorletor.
      /// </summary>
      public SylezaLorletor(ProductDetails pd)
        : base(pd)
      {
      }
    }
  }
}
