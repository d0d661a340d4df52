<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c" Namespace="Microsoft.SharePoint.WebControls" %>
<SharePoint:RenderingTemplate ID="VariationLabelsFieldControl" runat="server">
  <Template>
    <asp:DropDownList ID="drpVariationLabels" runat="server">
      <asp:ListItem Text="" Value="" />
    </asp:DropDownList>
    <asp:TextBox ID="txtVariationId" runat="server" />
    <asp:TextBox ID="txtVariationLabel" runat="server" />
  </Template>
</SharePoint:RenderingTemplate>
