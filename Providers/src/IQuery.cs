/*
 * Declares name-keyed saving and loading of a Query, with error text returned through errorMsg.
 */
using System;
using Models;

namespace Providers
{
    public interface IQuery
    {
        bool SaveQuery(String queryName, Query queryToSave, out String errorMsg);
        Query LoadQuery(String queryName, out String errorMsg);
    }
}
