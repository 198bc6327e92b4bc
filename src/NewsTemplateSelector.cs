/*
 * Picks a list-item template per item. The item is cast to News; imageNullTemplate is returned
 * when its image is null or empty, otherwise imageNotNullTemplate.
 */
using Xamarin.Forms;

namespace TorteTra
{
	public class NewsTemplateSelector: DataTemplateSelector
	{
		public DataTemplate imageNotNullTemplate { get; set; }
		public DataTemplate imageNullTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			var news = (News)item;
			if (string.IsNullOrEmpty(news.image))
			{
				return imageNullTemplate;
			}
			return imageNotNullTemplate;

		}
	}
}
