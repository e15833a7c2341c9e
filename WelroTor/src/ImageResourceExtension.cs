/*
 * XAML markup extension that loads the named embedded image from this assembly, returning null
 * when no Source name is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
	[ContentProperty("Source")]
	public class ImageResourceExtension : IMarkupExtension
	{
		public string Source { get; set; }
		 
		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Source == null)
				return null;

			return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
		}
	}
}
