<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ErrorPage.aspx.cs" Inherits="fenberel.ErrorPage" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <h2>Sorry, something went wrong.</h2>
    <p>Please try again, or go back to the <a href="Default.aspx">home page</a>.</p>
</body>
</html>
