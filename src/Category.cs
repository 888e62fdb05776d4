/*
 * Pairs a display name with an icon string, both set through the constructor.
 */
namespace ZaldaTia
{
	public class Category
	{
		public string Name { get; set; }
		public string Icon { get; set; }

		public Category(string name, string icon)
		{
			this.Name = name;
			this.Icon = icon;
		}
	}

}
