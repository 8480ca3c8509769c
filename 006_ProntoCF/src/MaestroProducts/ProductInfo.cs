using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace MaestroProducts
{
	/// <summary>
	/// Static catalogue of the simulated handsets, one instance per Product, built once in the
	/// static constructor and shared by every caller.
	/// </summary>
	class ProductInfo
	{
		/// <summary>
		/// Hold the specific brand info where the names are introduced.
		/// </summary>
		private BrandInfo BrandInfo;

		/// <summary>
		/// The layout that the product has.
		/// </summary>
		public LayoutStyle LayoutStyle;

		/// <summary>
		/// Image used for the product background.
		/// </summary>
		public Image BackgroundImage;

		/// <summary>
		/// Gets the name of the copyright text resource.
		/// </summary>
		/// <value>The name of the copyright text resource.</value>
		string CopyrightTextResource
		{
			get { return BrandInfo.CopyrightTextResource; }
		}



		/// <summary>
		/// Gets the name of the application.
		/// </summary>
		/// <value>The name of the application.</value>
		public String ApplicationName
		{
			get { return BrandInfo.ApplicationName; }
		}
		
		

		/// <summary>
		/// The product's logo (icon).
		/// </summary>
		public Icon Icon
		{
			get { return BrandInfo.Icon; }
		}

		/// <summary>
		/// Image used for the About dialog.
		/// </summary>
		public Image AboutImage
		{
			get { return BrandInfo.AboutImage; }
		}

		/// <summary>
		/// The brand this product is sold under.
		/// </summary>
		private MaestroBrand Brand;

		/// <summary>
		/// How the display looks like in real life (px).
		/// </summary>
		/// <value>The display width.</value>
		public int DisplayWidthInRealLife 
		{
			// Landscape layouts (Midi, Maxi) are 640 wide and portrait ones (Mini, Mili) 240; any
			// other layout, such as the Unknown product's, gives 0.
			get 
			{
				int result = 0;
				switch (LayoutStyle)
				{
					case LayoutStyle.Midi:
					case LayoutStyle.Maxi:
						result = 640;
						break;
					case LayoutStyle.Mini:
					case LayoutStyle.Mili:
						result = 240;
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// How the display looks like in real life (px).
		/// </summary>
		/// <value>The display height.</value>
		public int DisplayHeightInRealLife 
		{
			// Pairs with the width: Midi and Maxi give 640x480, Mini and Mili give 240x320,
			// anything else gives 0.
			get 
			{
				int result = 0;
				switch (LayoutStyle)
				{
					case LayoutStyle.Midi:
					case LayoutStyle.Maxi:
						result = 480;
						break;
					case LayoutStyle.Mini:
					case LayoutStyle.Mili:
						result = 320;
						break;
				}
				return result;
			}
		}

		public string CopyrightText
		{
			// Looks the name up in this assembly's Texts resources, so the base name must stay
			// "MaestroProducts.Texts" to match the generated Texts class. Returns null when no
			// resource name is set or the resource is missing.
			get
			{
				string result = null;
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager("MaestroProducts.Texts",
					System.Reflection.Assembly.GetExecutingAssembly());

				if (CopyrightTextResource != null)
				{
					result = rm.GetString(CopyrightTextResource);
				}

				return result;
			}
		}

		/// <summary>
		/// The rotary radii come straight from the RotaryDescriptor assigned in the static
		/// constructor.
		/// </summary>
		public int RotaryInnerRadius
		{
			get
			{
				return Rotary.innerRadius;
			}
		}

		public int RotaryOuterRadius
		{
			get
			{
				return Rotary.outerRadius;
			}
		}

		public int RotaryCenterRadius
		{
			get
			{
				return Rotary.centerRadius;
			}
		}

		public int RotaryOKRadius
		{
			get
			{
				return Rotary.okRadius;
			}
		}

		public int RotaryInnerCursorRadius
		{
			get
			{
				return Rotary.innerCursorRadius;
			}
		}

		/// <summary>
		/// Returns the ProductInfo object associated to the given maestroProduct,
		/// or null if nothing is found. No exception should be expected.
		/// </summary>
		/// <param name="maestroProduct">The Product that defines the requested product info.</param>
		/// <returns>An object containing info about the requested product, or null if not found.</returns>
		public static ProductInfo GetProductInfo(Product maestroProduct)
		{
			// TryGetValue leaves result null on a miss, so an unlisted key returns null instead of
			// throwing.
			ProductInfo result = null;

			products.TryGetValue(maestroProduct, out result);
						
			return result;
		}

		/// <summary>
		/// Linear, case-sensitive match on ProductName; a name that matches no entry maps to
		/// Product.Unknown.
		/// </summary>
		public static Product GetProduct(string productName)
		{
			foreach (KeyValuePair<Product, ProductInfo> pair in products)
			{
				if (pair.Value.ProductName == productName)
				{
					return pair.Key;
				}
			}

			return Product.Unknown;
		}

		private static Dictionary<Product, ProductInfo> products;

		static ProductInfo()
		{
			BrandInfo zentevikBrandInfo = new BrandInfo();
			BrandInfo pep2BrandInfo = new BrandInfo();
			BrandInfo selbebexBrandInfo = new BrandInfo();

			pep2BrandInfo.ApplicationName = "ProntoSimulator";
			selbebexBrandInfo.ApplicationName = "Wizz.it Ex Simulator";

			pep2BrandInfo.AboutImage = Images.Zentevik_About;
			selbebexBrandInfo.AboutImage = Images.Selbebex_About;

			pep2BrandInfo.CopyrightTextResource = "Zentevik_Copyright";
			selbebexBrandInfo.CopyrightTextResource = "Selbebex_Copyright";

			pep2BrandInfo.Icon = Images.pep2;
			selbebexBrandInfo.Icon = Images.WiEx;

			ProductInfo unknown = new ProductInfo();
			ProductInfo tsu9600 = new ProductInfo();
			ProductInfo tsu9400 = new ProductInfo();
			ProductInfo rc9001 = new ProductInfo();
			ProductInfo tsu9800 = new ProductInfo();
			ProductInfo tsu9300 = new ProductInfo();

			products = new Dictionary<Product, ProductInfo>();

			// Entries go into the dictionary before their fields are set; this works because the
			// dictionary holds references to the same objects that are filled in below.
			products.Add(Product.Unknown, unknown);
			products.Add(Product.TSU9600, tsu9600);
			products.Add(Product.TSU9400, tsu9400);
			products.Add(Product.RC9001, rc9001);
			products.Add(Product.TSU9800, tsu9800);
			products.Add(Product.TSU9300, tsu9300);

			tsu9600.LayoutStyle = LayoutStyle.Midi;
			tsu9400.LayoutStyle = LayoutStyle.Mini;
			rc9001.LayoutStyle = LayoutStyle.Midi;
			tsu9800.LayoutStyle = LayoutStyle.Maxi;
			tsu9300.LayoutStyle = LayoutStyle.Mili;

			unknown.Brand = MaestroBrand.Unknown;
			tsu9600.Brand = MaestroBrand.Zentevik;
			tsu9400.Brand = MaestroBrand.Zentevik;
			rc9001.Brand = MaestroBrand.Selbebex;
			tsu9800.Brand = MaestroBrand.Zentevik;
			tsu9300.Brand = MaestroBrand.Zentevik;

			unknown.BrandInfo = zentevikBrandInfo;
			tsu9600.BrandInfo = pep2BrandInfo;
			tsu9400.BrandInfo = pep2BrandInfo;
			rc9001.BrandInfo = selbebexBrandInfo;
			tsu9800.BrandInfo = pep2BrandInfo;
			tsu9300.BrandInfo = pep2BrandInfo;

			tsu9600.ProductConfSpec = "product-TSU9600.conf";
			tsu9400.ProductConfSpec = "product-TSU9400.conf";
			rc9001.ProductConfSpec = "product-RC9001.conf";
			tsu9800.ProductConfSpec = "product-TSU9800.conf";
			tsu9300.ProductConfSpec = "product-TSU9300.conf";

			tsu9600.ProductName = "TSU9600";
			tsu9400.ProductName = "TSU9400";
			rc9001.ProductName = "RC9001";
			tsu9800.ProductName = "TSU9800";
			tsu9300.ProductName = "TSU9300";

			tsu9600.BackgroundImage = Images.TSU9600_Background;
			tsu9400.BackgroundImage = Images.TSU9400_Background;
			rc9001.BackgroundImage = Images.RC9001_Background;
			tsu9800.BackgroundImage = Images.TSU9800_Background;
			tsu9300.BackgroundImage = Images.TSU9300_Background;

			// Arguments are ok, inner cursor, inner, center, outer; for example TSU9600 has OK
			// radius 23, inner cursor 24, inner 59, center 66 and outer 75. In every entry the
			// values grow in that order.
			tsu9600.Rotary = new RotaryDescriptor(23, 24, 59, 66, 75);
			tsu9400.Rotary = new RotaryDescriptor(27, 28, 65, 72, 82);
			rc9001.Rotary = new RotaryDescriptor(20, 22, 59, 65, 75);
			tsu9800.Rotary = new RotaryDescriptor(13, 14, 33, 36, 40);
			tsu9300.Rotary = new RotaryDescriptor(30, 31, 75, 84, 94);

			tsu9600.RotaryStyle = RotaryStyle.Radials;
			tsu9400.RotaryStyle = RotaryStyle.Radials;
			rc9001.RotaryStyle = RotaryStyle.Knobs;
			tsu9800.RotaryStyle = RotaryStyle.Radials;
			tsu9300.RotaryStyle = RotaryStyle.Radials;
		}

		/// <summary>
		/// The product configuration spec. associated to this product.
		/// </summary>
		public string ProductConfSpec;


		/// <summary>
		/// The name of this product. The same as the physical product.
		/// </summary>
		private string ProductName;

		/// <summary>
		/// Hold the rotary characteristics (center point, sizes, etc.).
		/// </summary>
		private RotaryDescriptor Rotary;

		public RotaryStyle RotaryStyle;

		/// <summary>
		/// For the Cursor image an unpressed key shows the brand's idle cursor; for any other image
		/// nothing is drawn until a key is pressed.
		/// </summary>
		public Image GetHardKeyImage(MaestroPanel.HardKeyImage hardKeyImage, MaestroPanel.HardKey hardKey)
		{
			Image image;

			if (hardKeyImage == MaestroPanel.HardKeyImage.Cursor)
			{
				if (hardKey == MaestroPanel.HardKey.None)
				{
					// Any brand other than Selbebex, Unknown included, uses the Zentevik images.
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorIdle;
					}
					else
					{
						image = Images.Zentevik_CursorIdle;
					}
				}
				else
				{
					image = GetPressedImage(hardKey);
				}
			}
			else
			{
				if (hardKey == MaestroPanel.HardKey.None)
				{
					image = null;
				}
				else
				{
					image = GetPressedImage(hardKey);
				}
			}

			return image;
		}

		/// <summary>
		/// Gets the image to display while the given hardKey is pressed.
		/// </summary>
		/// <param name="hardKey">The hard key to get the pressed image for.</param>
		/// <returns>An Image object to display over the panel, 
		/// or null if no image is required for that hard key.</returns>
		public Image GetPressedImage(MaestroPanel.HardKey hardKey)
		{
			Image image;

			// Only the five cursor keys have brand-specific images; the round and square buttons
			// share one image across brands, and keys not listed give null.
			switch (hardKey)
			{
				case MaestroPanel.HardKey.OK:
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorOk;
					}
					else
					{
						image = Images.Zentevik_CursorOk;
					}
					break;

				case MaestroPanel.HardKey.Left:
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorLeft;
					}
					else
					{
						image = Images.Zentevik_CursorLeft;
					}
					break;

				case MaestroPanel.HardKey.Right:
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorRight;
					}
					else
					{
						image = Images.Zentevik_CursorRight;
					}
					break;

				case MaestroPanel.HardKey.Up:
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorUp;
					}
					else
					{
						image = Images.Zentevik_CursorUp;
					}
					break;

				case MaestroPanel.HardKey.Down:
					if (Brand == MaestroBrand.Selbebex)
					{
						image = Images.Selbebex_CursorDown;
					}
					else
					{
						image = Images.Zentevik_CursorDown;
					}
					break;

				case MaestroPanel.HardKey.Backlight:
				case MaestroPanel.HardKey.Power:
				case MaestroPanel.HardKey.PageUp:
				case MaestroPanel.HardKey.PageDown:
				case MaestroPanel.HardKey.VolumeUp:
				case MaestroPanel.HardKey.VolumeDown:
				case MaestroPanel.HardKey.ChannelUp:
				case MaestroPanel.HardKey.ChannelDown:
				case MaestroPanel.HardKey.Mute:
				case MaestroPanel.HardKey.Menu:
				case MaestroPanel.HardKey.Home:
				case MaestroPanel.HardKey.Guide:
				case MaestroPanel.HardKey.Info:
				case MaestroPanel.HardKey.Back:
					image = Images.Zentevik_RoundButton;
					break;

				case MaestroPanel.HardKey.Firm1:
				case MaestroPanel.HardKey.Firm2:
				case MaestroPanel.HardKey.Firm3:
				case MaestroPanel.HardKey.Firm4:
				case MaestroPanel.HardKey.Firm5:
					image = Images.Zentevik_SquareButton;
					break;

				default:
					image = null;
					break;
			}

			return image;
		}

		public Image GetReleasedImage(MaestroPanel.HardKey hardKey)
		{
			return null;
		}
	}

	/// <summary>
	/// Keeps a group of parameters that characterize the rotary object
	/// for one product.
	/// </summary>
	sealed class RotaryDescriptor
	{
		internal RotaryDescriptor(int okRadius, int innerCursorRadius,
			int innerRadius, int centerRadius, int outerRadius)
		{
			this.okRadius = okRadius;
			this.innerCursorRadius = innerCursorRadius;
			this.innerRadius = innerRadius;
			this.centerRadius = centerRadius;
			this.outerRadius = outerRadius;
		}

		internal int okRadius;
		internal int innerCursorRadius;
		internal int innerRadius;
		internal int centerRadius;
		internal int outerRadius;
	}

}
