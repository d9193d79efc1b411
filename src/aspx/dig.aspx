<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.dig" %>
