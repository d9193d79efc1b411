/*
 * Static helpers that read a text file, write a string out as a file, fetch a URL into a file and
 * strip whitespace from markup. Every path goes through Server.MapPath of the current request, so
 * these work only while a request is being handled, and a relative path resolves against the
 * calling page's folder.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Text.RegularExpressions;

/// <summary>
/// NtToHtml 的摘要说明
/// </summary>
public class NtToHtml
{
	public NtToHtml()
	{
	}

    //读取模版文中内容
    public static String ReadTemplate(string templateUrl, Encoding code)
    {
        //读取模板文件
        string tempurl = System.Web.HttpContext.Current.Server.MapPath(templateUrl);
        StreamReader sr = null;
        string templateStr = null;
        try
        {
            //用输出的文件编码方式读取模板文
            sr = new StreamReader(tempurl, code);
            // The whole file is read at once with the given encoding; the callers shown pass
            // gb2312 for templates and config lists.
            templateStr = sr.ReadToEnd();
        }
        catch (Exception a)
        {
            throw a;
        }
        finally
        {
            if (sr != null) sr.Close();
        }
        return templateStr;

    }


    //创建文件
    public static string CreateHtml(string str, string htmlFile, string fileName, Encoding code)
    {
        StreamWriter sw = null;
        try
        {
            // fileName is appended to the mapped folder path with no separator added, and false
            // makes an existing file be overwritten.
            sw = new StreamWriter(System.Web.HttpContext.Current.Server.MapPath(htmlFile) + fileName, false, code);
            sw.Write(str);
            sw.Flush();
        }
        catch (Exception e)
        {
            throw e;
        }
        finally
        {
            if (sw != null) sw.Close();
        }
        // Only the bare file name comes back, not the full path.
        return fileName;
    }


    //HTML字符串格式化
    public static string ZipHtml(string Html)
    {
        // Drops whitespace between a closing > and the next <, e.g. "</p>\r\n  <p>" becomes
        // "</p><p>".
        Html = Regex.Replace(Html, @">\s+?<", "><");
        Html = Regex.Replace(Html, @"\r\n\s*", "");
        // Rewrites the body element with the same attributes and content up to the first closing
        // tag; with IgnoreCase an upper-case BODY tag pair comes out in lower case.
        Html = Regex.Replace(Html, @"<body([\s|\S]*?)>([\s|\S]*?)</body>", "<body$1>$2</body>", RegexOptions.IgnoreCase);
        return Html;
    }

    //URL打包成HTML文件
    public static string UrlToHtml(string url, Encoding code, string htmlFile, string fileName)
    {
        StreamReader sr = null;
        StreamWriter sw = null;
        string templateStr = null;
        WebRequest wReq = WebRequest.Create(url);           
        WebResponse wResp = wReq.GetResponse();
        sr = new StreamReader(wResp.GetResponseStream(), code);
        //读取模板文件
        try
        {
            sr = new StreamReader(wResp.GetResponseStream(), code);
            templateStr = sr.ReadToEnd();

        }
        catch (Exception e)
        {
            throw e;
        }
        finally
        {
            sr.Close();

        }
        //创建文文件
        try
        {
            // The fetched text is written back out with the same encoding it was decoded with.
            sw = new StreamWriter(System.Web.HttpContext.Current.Server.MapPath(htmlFile) + fileName, false, code);
            sw.Write(templateStr);
            sw.Flush();
        }
        catch (Exception e)
        {
            throw e;
        }
        finally
        {
            if (sw != null) sw.Close();
        }
        return fileName;
    }

}
