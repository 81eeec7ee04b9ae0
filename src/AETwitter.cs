/*
 * Renders a Twitter timeline from either pasted embed HTML or a bare handle, splicing data-*
 * attributes for size, theme, colors, tweet limit and chrome into the first anchor. For a handle
 * it builds the anchor and the widgets script itself. The source value is the personalized
 * TwitterWhat, replaced by query values in iframe mode and then by a connected provider's
 * non-empty field. OnInit may add an edge-mode meta tag. OnInit and RenderContents both append to
 * the dmp trace buffer, which RenderContents writes out only when tracing is on.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace AETwitterWebpart
{
	public class AETwitter : System.Web.UI.WebControls.WebParts.WebPart
	{
		/// <summary>
		/// Holds either a pasted snippet that starts with "&lt;a" or a handle; RenderContents
		/// builds its own anchor for any value that does not start with "&lt;a".
		/// </summary>
		[WebBrowsable(true),WebDisplayName("Twitter Code"),WebDescription("Enter the Twitter HTML code from the Twitter website"),Personalizable]
		public string TwitterWhat
		{
		    get{ return _TwitterWhat; } 
		    set{ _TwitterWhat = value; }			
		}

		protected string _TwitterWhat="";

		[WebBrowsable(true),WebDisplayName("Title"),WebDescription("Enter the optional title of the Twitter web part"),Personalizable]
		public string TwitterTitle
		{
		    get{ return _TwitterTitle; } 
		    set{ _TwitterTitle = value; }			
		}

		protected string _TwitterTitle="";

		[WebBrowsable(true),WebDisplayName("Web Part height (px)"),WebDescription("Enter the web part height in pixels"),Personalizable]
		public int TwitterHeight
		{
		    get{ return _TwitterHeight; } 
		    set{ _TwitterHeight = value; }			
		}

		protected int _TwitterHeight=400;

		/// <summary>
		/// Zero leaves data-width out so the widget takes the available width.
		/// </summary>
		[WebBrowsable(true),WebDisplayName("Web Part width (px)"),WebDescription("Enter the web part width in pixels (set to 0 to use available width"),Personalizable]
		public int TwitterWidth
		{
		    get{ return _TwitterWidth; } 
		    set{ _TwitterWidth = value; }			
		}

		protected int _TwitterWidth=0;

		/// <summary>
		/// Zero or negative adds no data-tweet-limit; values above 20 are capped at 20 when
		/// rendered.
		/// </summary>
		[WebBrowsable(true),WebDisplayName("Nbr. of Tweets displayed"),WebDescription("Enter the maximum number of tweets to show (set to zero to show all tweets"),Personalizable]
		public int NbrTweets
		{
		    get{ return _NbrTweets; } 
		    set{ _NbrTweets = value; }			
		}

		protected int _NbrTweets=3;

		[WebBrowsable(true),WebDisplayName("Use Dark Theme"),WebDescription("use the light or the dark theme"),Personalizable]
		public bool DarkTheme
		{
		    get{ return _DarkTheme; } 
		    set{ _DarkTheme = value; }			
		}

		protected bool _DarkTheme=false;

		[WebBrowsable(true),WebDisplayName("Show Header"),WebDescription("Show or hide the header area"),Personalizable]
		public bool ShowHeader
		{
		    get{ return _ShowHeader; } 
		    set{ _ShowHeader = value; }			
		}

		protected bool _ShowHeader=true;

		[WebBrowsable(true),WebDisplayName("Show Footer"),WebDescription("Show or hide the footer area"),Personalizable]
		public bool ShowFooter
		{
		    get{ return _ShowFooter; } 
		    set{ _ShowFooter = value; }			
		}

		protected bool _ShowFooter=true;

		[WebBrowsable(true),WebDisplayName("Show Borders"),WebDescription("Show or hide the borders"),Personalizable]
		public bool ShowBorder
		{
		    get{ return _ShowBorder; } 
		    set{ _ShowBorder = value; }			
		}

		protected bool _ShowBorder=true;

		[WebBrowsable(true),WebDisplayName("Show Background Color"),WebDescription("Show or hide the background color"),Personalizable]
		public bool ShowBackground
		{
		    get{ return _ShowBackground; } 
		    set{ _ShowBackground = value; }			
		}

		protected bool _ShowBackground=true;

		/// <summary>
		/// Both color strings are copied as typed into their data attributes; an empty value omits
		/// the attribute.
		/// </summary>
		[WebBrowsable(true),WebDisplayName("Link Color"),WebDescription("optionally enter the link color as a hex RGB value (#0033cc)"),Personalizable]
		public string LinkColor
		{
		    get{ return _LinkColor; } 
		    set{ _LinkColor = value; }			
		}

		protected string _LinkColor="";

		[WebBrowsable(true),WebDisplayName("Border Color"),WebDescription("optionally enter the border color as a hex RGB value (#0033cc)"),Personalizable]
		public string TwitterBorderColor
		{
		    get{ return _TwitterBorderColor; } 
		    set{ _TwitterBorderColor = value; }			
		}

		protected string _TwitterBorderColor="";

		/// <summary>
		/// Read as substrings: containing "IE10=0" suppresses the edge-mode meta tag in OnInit, and
		/// starting with "trace=1" turns tracing on in RenderContents.
		/// </summary>
		[WebBrowsable(true),WebDisplayName("Options"),WebDescription("Enter any additional optional web part options as needed"),Personalizable]
		public string Options
		{
		    get{ return _Options; } 
		    set{ _Options = value; }			
		}

		protected string _Options="";
		
		/// <summary>
		/// Returns a single MyEditor whose ID is derived from this part's ID, so each web part
		/// instance gets a distinct editor part ID.
		/// </summary>
		public override EditorPartCollection CreateEditorParts()
		{
		 	ArrayList editorParts = new ArrayList();

		 	MyEditor e = new MyEditor();
		 	e.ID = this.ID + "_editorPart";

		 	editorParts.Add(e);

		 	return new EditorPartCollection(editorParts);
		}


		protected override void OnInit(EventArgs e)
		{
		  // A query AEdisabled=1 or a title ending in "/disabled" skips all setup; RenderContents
		  // checks the same condition and renders nothing.
		  if((this.Page.Request.QueryString["AEdisabled"]=="1")||this.Title.EndsWith("/disabled")) { return; };
		  dmp += "<li><b>OnInit</b>";
		  try
		   {
		    // A useragent query value replaces the real one without lowercasing; a null UserAgent
		    // makes ToLower throw, which the catch below records in the trace.
		    string ua = HttpContext.Current.Request.UserAgent.ToLower();
		    string uaqs = HttpContext.Current.Request.QueryString["useragent"];
		    if (!string.IsNullOrEmpty(uaqs))
		      { ua = uaqs; };
		    dmp += "<br>UA=" + HttpUtility.HtmlEncode(ua);
		    // The meta tag is added only for agents without "chrome/" and only when Options lacks
		    // "IE10=0". It goes in at index 0 so it precedes the header's other controls.
		    if (ua.Contains("chrome/")==false)
		    if(_Options.Contains("IE10=0")==false)  
		    {
		        dmp += "<br>setting Edge Mode..";
		        HtmlMeta EdgeMeta = new HtmlMeta(); 
		        EdgeMeta.HttpEquiv = "X-UA-Compatible";
		        EdgeMeta.Content = "IE=edge";
		        Page.Header.Controls.AddAt(0,EdgeMeta);
		    };
		   }
		    catch (Exception ex) { dmp+="<li>UserAgent Error:"+ex.Message; }; 

	      base.OnInit(e);
		}

		/// <summary>
		/// Trace HTML built as list items during the request; it is shown only when tracing is
		/// enabled.
		/// </summary>
		string dmp="";

		protected override  void CreateChildControls()
		{
		  CssClass="AETW AEWebpart";  
		}



		protected override void RenderContents(HtmlTextWriter writer)
		{
		  if((this.Page.Request.QueryString["AEdisabled"]=="1")||this.Title.EndsWith("/disabled")) { return; };
		  // Any aetrace value in the query turns tracing on, even an empty one.
		  bool _trace = !(HttpContext.Current.Request.QueryString["aetrace"]==null);
		  if(_Options.StartsWith("trace=1")) { _trace = true; };
		  bool ifr = !(HttpContext.Current.Request.QueryString ["ifr"]==null);
		  
		  string what = _TwitterWhat;

		  // In iframe mode the handle query value is used, or the url value when handle is empty.
		  if(ifr) 
		   { 
		    what = HttpContext.Current.Request.QueryString ["handle"]; 
		    if (String.IsNullOrEmpty(what)) 
		     { what = HttpContext.Current.Request.QueryString ["url"]; } ;
		   };

		 // ----- handle Connection --------
		 bool _conn = (myProvider!=null);	  
		 if(_trace){ dmp += "<li>Connected:"+_conn; };

	     try 
	      {
		   // A connected provider's non-empty field overrides both the property and the query
		   // values.
		   if ( ( _conn==true) && (!(myField is DBNull))&&(!String.IsNullOrEmpty(myField)) )  
		    { what = myField; }; 
		  } 
	     catch(Exception esp)
		  { writer.Write("Connection Error:"+esp.Message); }


		  // The not-configured message appears only when nothing was supplied and no provider is
		  // connected.
		  if((String.IsNullOrEmpty(what))&&(_conn==false))
		   { writer.Write("Web Part not yet configured!");
		     return; 
		   };
		  string c = what;
		  if(_trace) { dmp += "<li>Handle="+what.Replace("<","&lt;").Replace(">","&gt;"); }; 
		  if((ifr==true)||(c.StartsWith("<a")==false))
		   {
		    if (_trace) { dmp += "<li>using handle.."; };
			c="<a class='twitter-timeline' href='https://twitter.com/"+HttpUtility.HtmlAttributeEncode(what)+"?ref_src=twsrc%5Etfw'>Tweets</a>";
			c+="<script async src='https://platform.twitter.com/widgets.js' charset='utf-8'></script>";
		   };


		  if(!String.IsNullOrEmpty(c))
		   {
			// data-height is always emitted; the other attributes are appended only when their
			// settings ask for them.
			string q="data-height='"+_TwitterHeight+"'"; 
			if(_TwitterWidth!=0)
			 { q+=" data-width='"+_TwitterWidth+"'"; };
		    if ((_DarkTheme==true)||(HttpContext.Current.Request.QueryString ["dark"]=="1"))
		     { q+=" data-theme='dark'"; }
		    else 
		     { q+=" data-theme='light'"; };

		   if(!String.IsNullOrEmpty(_LinkColor)) 
		    { q+=" data-link-color='"+_LinkColor+"'"; };
		   if(!String.IsNullOrEmpty(_TwitterBorderColor)) 
		    { q+=" data-border-color='"+_TwitterBorderColor+"'"; };

		   int NbrT = _NbrTweets;
		   if(HttpContext.Current.Request.QueryString ["max"]!=null)
		    { int max; if(int.TryParse(HttpContext.Current.Request.QueryString ["max"], out max)) { NbrT = max; }; };
		   if(_trace) { dmp += "<li>NbrTweets="+NbrT; }; 
		   // For example, max=50 becomes a limit of 20, while 0 adds no limit attribute at all.
		   if(NbrT>0)
		    { if(NbrT>20) { NbrT = 20; };
		      q+=" data-tweet-limit='"+NbrT+"'"; };

		   string twitter_chrome="";
		   // Iframe mode forces transparent, nofooter and noheader. TrimStart removes the leading
		   // space when "transparent" is absent, so " noborders" becomes "noborders".
		   if((_ShowBackground==false)||(ifr))twitter_chrome+="transparent";
		   if (_ShowBorder==false)  twitter_chrome+=" noborders";
		   if ((_ShowFooter==false)||(ifr)) twitter_chrome+=" nofooter";
		   if ((_ShowHeader==false)||(ifr)) twitter_chrome+=" noheader";
		   if (!String.IsNullOrEmpty(twitter_chrome))
		    { twitter_chrome=" data-chrome='"+twitter_chrome.TrimStart()+"'"; };

		   // The attributes are inserted right after the first "<a " in the markup; if that text
		   // is not found, the markup is written unchanged.
		   int li = c.IndexOf("<a ");
		   if (li>=0) 
		   { c="<a "+q+" "+twitter_chrome+c.Substring(li+3); }; 
		  }; // handle

		  if (_trace) { dmp += "<br><textarea>"+HttpUtility.HtmlEncode(c)+"</textarea>"; };


		  if(!String.IsNullOrEmpty(_TwitterTitle))
			writer.Write(_TwitterTitle+"<br/>");

		 // In iframe mode a script polls every 200 ms for the widget element and copies its
		 // scrollHeight to the parent page's AEIF_ element. It stops after the third non-zero
		 // reading.
		 if(HttpContext.Current.Request.QueryString ["ifr"]!=null) 
		  {
		    c+= "<script type='text/javascript'>\r\n"+
		        "var n = 0;\r\n"+
		        "function checkTwitter() {\r\n"+
		        "   var ifr = document.getElementById('twitter-widget-0');\r\n"+
		        "   if (ifr != null && ifr.scrollHeight != 0) {\r\n"+
		        "     //console.dir(ifr);\r\n"+
		        "     n++;\r\n"+
		        "     if (n>2) {clearInterval(watcho)};\r\n"+
		        "     window.parent.document.getElementById('AEIF_[ifr]').height = ifr.scrollHeight;\r\n"+
		        "   }\r\n"+
		        "}\r\n"+
		        "var watcho = window.setInterval(checkTwitter,200);\r\n"+
		       "</script>";
		    // The placeholder is replaced with the JavaScript-string-encoded ifr value, so it
		    // cannot end the quoted element ID.
		    c = c.Replace("[ifr]",HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.QueryString ["ifr"]));
		  };

		  string bgc = HttpContext.Current.Request.QueryString["bgc"];
		  // The bgc query value is written into a style rule only after IsColorValue accepts every
		  // character.
		  if(!String.IsNullOrEmpty(bgc) && IsColorValue(bgc)) 
		   { writer.Write("<style>#MyWebpart {background-color:"+bgc+"}</style>"); };
		  if (_trace) { writer.Write("<ul style='font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em;clear:both'>"+dmp+"</ul>");  };
		  writer.Write(c);

		}

		/// <summary>
		/// Accepts letters, digits, '#', parentheses, commas, periods, '%' and spaces. For example,
		/// "rgb(0, 51, 204)" passes, while "red;}" fails at ';'.
		/// </summary>
		private static bool IsColorValue(string value)
		{
		  foreach (char ch in value)
		   {
		    if (!(char.IsLetterOrDigit(ch) || ch=='#' || ch=='(' || ch==')' || ch==',' || ch=='.' || ch=='%' || ch==' '))
		     { return false; }
		   }
		  return true;
		}

		private string myField="";
		private IWebPartField myProvider;

		/// <summary>
		/// Consumer end of a "Field" connection: it stores the provider and asks it to push its
		/// value through ReceiveField.
		/// </summary>
		[ ConnectionConsumer( "Field" ) ]
	    public void SetConnectionInterface( IWebPartField provider )
	    {
          myProvider = provider;
          provider.GetFieldValue( new FieldCallback( ReceiveField ) ); 
	    }

	    /// <summary>
	    /// A null or DBNull value leaves myField at its previous value, so RenderContents keeps its
	    /// non-connection source.
	    /// </summary>
	    private void ReceiveField( object objField )
	    {
          if( objField != null && !(objField is System.DBNull))
          {
             myField = (string)objField;
          }
        }

	}
}
