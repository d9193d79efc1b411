<%@ Application Inherits="SeldeNo.Global" Language="C#" %>
