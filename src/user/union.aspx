<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.union" %>
