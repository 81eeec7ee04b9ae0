/*
 * Editor part for the web part: it renders only fixed attribution text with links. SyncChanges
 * does nothing and ApplyChanges always reports success, so no property is changed through it.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace AETwitterWebpart
{
	public class MyEditor : System.Web.UI.WebControls.WebParts.EditorPart
	{
		protected override void RenderContents(HtmlTextWriter writer)
		{
	      writer.Write("&nbsp;ALTEVEL Twitter Widget Web Part<br>&nbsp;&copy; 2020 <a href='http://www.vendor.example/sharepoint' title='Vendor Sharepoint Homepage'>VENDOR SOFTWARE</a>");
		  writer.Write("<br><span style='color:gray'>&nbsp;&nbsp;Version 2.0.8</span>");
	      writer.Write("&nbsp;<a href='http://www.vendor.example/apps/page.asp?Q=5794' target=_blank>(Details..)</a>");
		}

		  public override void SyncChanges ()
	     {}

		  public override bool ApplyChanges ()  
		   { return true; }

	}
}
