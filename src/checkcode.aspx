<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.checkcode" %>
