/*
 * Prepares HTML for display or reduces it to plain text. ReFormatHTML wraps fragments that lack a
 * body tag and strips font-size declarations and &nbsp;. It then adds a stylesheet link after a
 * literal <head> and finishes with StripRTF. The image helpers parse with AngleSharp and take each
 * img's last srcset candidate. They either list it, point the image at an absolute URL, or inline
 * matching bytes as a base64 data URI. Parse failures go to Helpers.ReportWarning instead of
 * propagating.
 */
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Magister.Api.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Magister.Api.Helpers
{
	public static class HtmlHelper
	{
		/// <summary>
		/// Needs exactly one character before and after a single digit, so "font-size: 12px"
		/// matches (space, 1, 2).
		/// </summary>
		private const string regexpatternFontSize = @"((font-size:).[0-9].(px|pt))";
		private const string regexpatternBodyStyle = @"(<body)";
		private const string bodystyle = " style=\" color: #666666; font-family: HelveticaNeue; font-size:{0}px;\"";
		private const string htmlstart = "<html><body>";
		private const string htmlend = "</body></html>";

		public static string ReFormatHTML(this string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}

			// Only a case-sensitive "<body" counts; Regex.Match returns Match.Empty when nothing
			// matches.
			if (Regex.Match(input, regexpatternBodyStyle) == Match.Empty)
			{
				int fontSize = (int)Device.GetNamedSize(NamedSize.Default, typeof(Label));
				input = string.Format(htmlstart, fontSize) + input + htmlend;
			}
			// Alle font-sizes weghalen
			input = Regex.Replace(input, regexpatternFontSize, string.Empty);
			// Alle nbsp vervangen door een spatie.
			input = input.Replace("&nbsp;", " ");

			input = AddStyleSheet(input);

			// Alle \r en \n\t\t weghalen
			return StripRTF(input);
		}

		public static string AddStyleSheet(string input)
		{
			// Null stays null; without a literal "<head>" the text is unchanged.
			input = input?.Replace("<head>", "                \n                    <head><link rel=\"stylesheet\" href=\"style.css\" media=\"all\" />");
			return input;
		}

		public static string StripHTML(this string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}
			input = Regex.Replace(input, @"</p>", "\r\n");
			// Each tag and entity becomes a space, and one Replace pass halves runs of spaces
			// rather than collapsing them. Example: "<p>Hi&amp;you</p>" ends as "Hi you\n" once
			// StripRTF removes the \r.
			input = Regex.Replace(input, "<.*?>|&.*?;", " ").Replace("  ", " ").TrimStart();
			return StripRTF(input);
		}

		/// <summary>
		/// Strip alle \r en \n\t\t weg omdat deze dingen niet werken op alle platformen, en zet de marge van paragrafen op 0.
		/// </summary>
		public static string StripRTF(string input)
		{
			// A lone \n survives; only \r and the sequence \n\t\t are removed. Regex.Replace
			// throws on null, so callers check first.
			input = Regex.Replace(Regex.Replace(input, @"\r|\n\t\t", string.Empty), "<p style=\"", "<p style=\"margin:0; ");
			return input;
		}

		public static string EntersToHtmlBR(this string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return input;
			}
			// \r is left in place, so "\r\n" becomes "\r</br>".
			return Regex.Replace(input, @"\n", "</br>");
		}

		public static List<string> GetRelativeImageLinks(string html)
		{
			List<string> imageLinks = new List<string>();

			// A null result from a parse failure counts as no images.
			foreach (IHtmlImageElement image in GetImageElementsFromHtml(html) ?? new List<IHtmlImageElement>())
			{
				if (!string.IsNullOrWhiteSpace(image.SourceSet))
				{
					// For srcset "a.png 1x, b.png 2x" the last candidate trims to "b.png 2x", and
					// "b.png" is kept; images with only src are skipped.
					string lastSource = image.SourceSet.Split(',').LastOrDefault();
					if (!string.IsNullOrWhiteSpace(lastSource))
					{
						imageLinks.Add(lastSource.Trim().Split(' ').FirstOrDefault());
					}
				}
			}

			return imageLinks;
		}

		public static string ReplaceImageLinksWithBase64Encoding(string html, Dictionary<string, byte[]> linkAndByte)
		{
			string modifiedHtml = html;

			try
			{
				var parser = new HtmlParser();
				var document = parser.ParseDocument(html);

				foreach (var image in document.Images.ToList())
				{
					if (!string.IsNullOrWhiteSpace(image.SourceSet))
					{
						var lastSource = image.SourceSet.Split(',').LastOrDefault();
						if (!string.IsNullOrWhiteSpace(lastSource))
						{
							var link = lastSource.Trim().Split(' ').FirstOrDefault();
							byte[] fileData;
							// Keys must equal the link text exactly as extracted here.
							if (linkAndByte.TryGetValue(link, out fileData))
							{
								var fileEncoding = Convert.ToBase64String(fileData);
								image.Source = "data:image/png;base64, " + fileEncoding;
								image.SourceSet = string.Empty;
								image.Sizes = string.Empty;
								image.ClassName = "embedded-image";
							}

							// Runs for every image with a nonblank candidate, even without bytes,
							// so the output is AngleSharp's normalized document once any such
							// image exists; otherwise the original string is returned.
							modifiedHtml = document.DocumentElement.OuterHtml;
						}
					}
				}

				return modifiedHtml;
			}
			catch (Exception ex)
			{
				Helper.Helpers.ReportWarning(ex, nameof(ReplaceImageLinksWithBase64Encoding), ex.Message);
			}

			// After an exception, the last serialized state is returned, possibly with some images
			// already replaced.
			return modifiedHtml;
		}

		/// <summary>
		/// Vervang relatieve links met absolute links.
		/// </summary>
		public static string ModifyImageLinksToAbsoluteLinks(string html, string baseUrl)
		{
			string modifiedHtml = html;

			try
			{
				var parser = new HtmlParser();
				var document = parser.ParseDocument(html);

				foreach (var image in document.Images.ToList())
				{
					if (!string.IsNullOrWhiteSpace(image.SourceSet))
					{
						var lastSource = image.SourceSet.Split(',').LastOrDefault();
						if (!string.IsNullOrWhiteSpace(lastSource))
						{
							var link = lastSource.Trim().Split(' ').FirstOrDefault();
							// Plain concatenation with no separator added, so baseUrl must end
							// where link starts.
							string fullUrl = baseUrl + link;
							image.Source = fullUrl;
							image.SourceSet = string.Empty;
							image.Sizes = string.Empty;
							modifiedHtml = document.DocumentElement.OuterHtml;
						}
					}
				}

				return modifiedHtml;
			}
			catch (Exception ex)
			{
				Helper.Helpers.ReportWarning(ex, "ModifyHtmlForImages", ex.Message);
			}

			return modifiedHtml;
		}

		private static string ConvertWhiteSpaceToSpaces(string value)
		{
			// Each newline, carriage return or tab becomes one space, so "\r\n" turns into two
			// spaces.
			return Regex.Replace(value, "[\n\r\t]", " ");
		}

		private static List<IHtmlImageElement> GetImageElementsFromHtml(string html)
		{
			List<IHtmlImageElement> images = null;
			try
			{
				var parser = new HtmlParser();
				var document = parser.ParseDocument(html);
				images = document.Images.ToList();
			}
			catch (Exception ex)
			{
				Helper.Helpers.ReportWarning(ex, nameof(GetImageElementsFromHtml), ex.Message);
			}
			return images;
		}
	}
}
