<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.admin" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>管理员</title></head>
<body>
<form id="Form1" runat="server">
<h3>管理员</h3>
<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" DataKeyField="Id">
<Columns>
<asp:BoundColumn DataField="Id" HeaderText="编号" ReadOnly="True" />
<asp:TemplateColumn HeaderText="用户名">
<ItemTemplate><%# Eval("UserName") %></ItemTemplate>
<EditItemTemplate><asp:TextBox id="TextBox1" runat="server" Text='<%# Eval("UserName") %>' /></EditItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="新密码">
<ItemTemplate>******</ItemTemplate>
<EditItemTemplate><asp:TextBox id="TextBox2" runat="server" TextMode="Password" /> 不改请留空</EditItemTemplate>
</asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="保存" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<h3>添加管理员</h3>
<p>用户名：<asp:TextBox id="TextBox3" runat="server" /> 密码：<asp:TextBox id="TextBox4" runat="server" TextMode="Password" /> <asp:Button id="Button1" runat="server" Text="添加" /></p>
</form>
</body></html>
