<%-- Stand-in for a web part page host: Mono's System.Web has no WebPartManager, zones, EditorZone or connections, so this page plays them around AETwitter. --%>
<%@ Page Language="C#" %>
<%@ Register Assembly="AETwitterWebpart" Namespace="AETwitterWebpart" TagPrefix="ae" %>
<%@ Import Namespace="System.ComponentModel" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<script runat="server">
// Connection stand-in: a query-string filter part providing one field.
class QueryStringField : IWebPartField
{
  public string Value;
  public PropertyDescriptor Schema { get { return null; } }
  public void GetFieldValue(FieldCallback callback) { callback(Value); }
}

protected void Page_Load(object sender, EventArgs e)
{
  if (Request.QueryString["field"] != null)
    Twitter1.SetConnectionInterface(new QueryStringField { Value = Request.QueryString["field"] });
  Zone.SetRenderMethodDelegate(RenderZone);
}

// Zone stand-in: the chrome a zone draws around the part, without the part's RenderControl (Mono's WebPart.Direction throws);
// with ?edit=1 the EditorZone stand-in renders the part's editor parts after it.
void RenderZone(HtmlTextWriter writer, Control zone)
{
  writer.Write("<div id='" + Twitter1.ClientID + "' class='" + Twitter1.CssClass + "'>");
  typeof(WebControl).GetMethod("RenderContents", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Twitter1, new object[] { writer });
  writer.Write("</div>");
  if (Request.QueryString["edit"] == "1")
    foreach (EditorPart part in Twitter1.CreateEditorParts()) part.RenderControl(writer);
}
</script>
<html>
<head runat="server"><title>Web part page</title></head>
<body>
<form runat="server">
<asp:PlaceHolder ID="Zone" runat="server">
<ae:AETwitter ID="Twitter1" runat="server" TwitterTitle="NASA on Twitter" TwitterWidth="300" LinkColor="#0033cc" ShowBorder="false"
  TwitterWhat="<a class='twitter-timeline' href='https://twitter.com/nasa'>Tweets by NASA</a>" />
</asp:PlaceHolder>
</form>
</body>
</html>
