/*
 * Product details and branding choices for the loop tester. The abstract product supplies its logo
 * in three sizes from resources, and the nested Default adds the title and an empty description.
 * Every branding class hands such a product, built with COMPANYTITLE, to its platform branding
 * base.
 */
using Lorletor.Utils;

namespace Lorletor.LoopTester
{
	public abstract class LoopTesterProduct : ProductDetails
	{
		public class Default : LoopTesterProduct
		{
			private readonly string mCompanyTitle;

			public Default (string companyTitle)
			{
				mCompanyTitle = companyTitle;
			}

			public override string ProductTitle
			{
				get { return Properties.Messages.LoopTester; }
			}

			public override string ProductDescription
			{
				get { return string.Empty; }
			}
		}

		public override System.Drawing.Image ProductLogo256
		{
			get { return global::Lorletor.LoopTester.Properties.Resources.looptesterbox256; }
		}

		public override System.Drawing.Image ProductLogo128
		{
			get { return global::Lorletor.LoopTester.Properties.Resources.looptesterbox128; }
		}

		public override System.Drawing.Image ProductLogo64
		{
			get { return global::Lorletor.LoopTester.Properties.Resources.looptesterbox64; }
		}
	}

	public static class LoopTesterBranding
	{
		public class Dallatia : global::Lorletor.Utils.ProductBranding.Dallatia
		{
			public Dallatia ()
				: base(new LoopTesterProduct.Default(COMPANYTITLE))
			{
			}
		}

		/// <summary>
		/// Adds nothing, so choosing Default gives the same branding as Dallatia.
		/// </summary>
		public class Default : Dallatia
		{
			public Default () {}
		}


		/// <summary>
		/// Inside LoopTesterBranding the name Lorletor means this class, so the base and the
		/// earlier classes reach the namespace through global::.
		/// </summary>
		public class Lorletor : global::Lorletor.Utils.ProductBranding.Lorletor
		{
			public Lorletor ()
				: base(new LoopTesterProduct.Default(COMPANYTITLE))
			{
			}
		}

	}
}
