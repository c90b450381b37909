/*
 * Writes a query's text to the file named by queryName and reads it back, reporting failure by a
 * false or null return plus the exception message instead of throwing. Only QueryText is stored.
 */
using System;
using System.IO;
using Models;
using Providers;

namespace FSProviders
{
    public class Query: IQuery
    {
      public bool SaveQuery(string queryName, Models.Query queryToSave, out string errorMsg)
      {
        errorMsg = string.Empty;
        TextWriter writer= null;
        try
        {
          // Passing false overwrites any existing file, so it holds only the latest save.
          writer = new StreamWriter(queryName,false);
          writer.Write(queryToSave.QueryText);
          writer.Flush();

          return true;
        }
        catch (Exception ex)
        {
          // Any exception, such as a bad path or denied access, ends here, so callers must check
          // the return value.
          errorMsg = ex.Message;
          return false;
        }
        finally
        {
          if (writer != null)
          {
            writer.Close();
            writer.Dispose();
          }

        }
      }

      public Models.Query LoadQuery(string queryName, out string errorMsg)
      {
        errorMsg = string.Empty;
        TextReader reader = null;
        try
        {
          reader=new StreamReader(queryName);
          // The stored text carries no type or timeout, so every load comes back as SELECT with
          // 30.
          return new Models.Query(reader.ReadToEnd(),Models.Query.QueryType.SELECT,30);
        }
        catch (Exception e)
        {
          errorMsg = e.Message;
          return null;
        }
        finally
        {
          // reader stays null if the constructor threw, so there is nothing to close.
          if (reader != null)
          {
            reader.Close();
            reader.Dispose();
          }
        }
      }
    }
}
