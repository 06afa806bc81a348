/*
 * Opens the help screen of a started game and checks, through the shown text, the scroll bar value
 * and the page height, that the help scrolls, resizes its text, jumps from the index and restores
 * the saved text size. A second test loads a document from a string.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HelpTests
	{
		// the height of the page of the document shown
		static float pageHeight()
		{
			// Returns the height of the first RDoc found among the active children of the roots,
			// or 0 when no document is shown.
			foreach (var root in Frames.roots())
			{
				foreach (var page in root.GetComponentsInChildren<RDoc>(false)) return page.getDocHeight();
			}
			return 0f;
		}

		[Fact]
		public void HelpShowsTheDocumentScrollsResizesJumpsFromTheIndexAndKeepsTheTextSize()
		{
			var start = Start.withProfile();
			var help = start.main.stateHelp;
			string shown = start.run("click Help", "wait 2", "show");
			Assert.Contains("helpTitle/Text: Ball Game: quick start", shown);
			Assert.Contains("txt: Starting out", shown);
			Assert.DoesNotContain("txt: What it does", shown);
			// Three wheel steps down bring the next section into view, and three steps up return
			// to the top.
			Assert.Contains("txt: What it does", start.run("wheel displayArea -3", "show"));
			start.run("wheel displayArea 3");

			start.run("drag displayArea 0 200");
			float dragged = help.scrollBar.value;
			Assert.True(dragged > 0f, "dragging scrolls down");
			start.run("drag scrollBar 0 -200");
			Assert.True(help.scrollBar.value > dragged + 0.3f, "the scroll bar scrolls");

			float height = pageHeight();
			start.run("click A+", "click A+");
			float larger = pageHeight();
			Assert.True(larger > height);
			start.run("click A-");
			Assert.True(pageHeight() < larger);
			float chosen = pageHeight();

			Assert.Contains("helpTitle/Text: Index: Ball Game: quick start", start.run("click Index", "show"));
			start.run("click Snooker");
			Assert.Contains("helpTitle/Text: Ball Game: quick start", start.show());
			Assert.True(help.scrollBar.value > 0.3f, "jumped down to snooker");

			Assert.Contains("Text: Play", start.run("click done", "wait 3", "show"));
			// The chosen size is written as helpFontSize to snooky.options in the data folder when
			// help is left, and reopening help gives the same page height.
			Assert.Contains("<helpFontSize>1</helpFontSize>", File.ReadAllText(Path.Combine(start.data, "snooky.options")));
			start.run("click Help", "wait 2");
			Assert.Equal(chosen, pageHeight());
		}

		[Fact]
		public void ACommentInTheDocumentIsSkipped()
		{
			// The XML comment yields no item, so the body holds just the two text strings.
			var doc = XmlDoc.loadText("<Document><body><!-- a note --><t>Hello</t><t>again</t></body></Document>");
			Assert.Equal(new[] { "Hello", "again" }, doc.document.body.items.ConvertAll(i => ((XmlDoc.TextString)i).text));
		}
	}
}
