<%@ Page language="c#" Codebehind="WebForm1.aspx.cs" AutoEventWireup="false" Inherits="SqlDataCache.WebForm1" %>
<html>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:Label id="cacheStatus" runat="server"></asp:Label>
			<asp:DataGrid id="DataGrid1" runat="server"></asp:DataGrid>
		</form>
	</body>
</html>
