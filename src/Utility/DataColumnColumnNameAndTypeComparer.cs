/*
 * Compares the column schemas of DataTables, matching columns by name and data type and ignoring
 * column order. The comparer gives both equality and a hash built from those two fields, which
 * LINQ Except needs in order to match columns across tables. Each extension method takes a column
 * set difference and counts an empty remainder as success. If either table is null, all three
 * methods return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace LoadBankUI.Utility
{
    public class DataColumnEqualityComparer : IEqualityComparer<DataColumn>
    {
        public static DataColumnEqualityComparer Instance = new DataColumnEqualityComparer();
        private DataColumnEqualityComparer() { }
        /// <summary>
        /// Names are compared with !=, which is ordinal and case-sensitive, so "Id" and "ID" are
        /// different columns. A column whose name matches but whose type differs (int versus
        /// double) also does not match.
        /// </summary>
        public bool Equals(DataColumn x, DataColumn y)
        {
            if (x.ColumnName != y.ColumnName) return false;
            else if (x.DataType != y.DataType) return false;
            else return true;
        }

        public int GetHashCode(DataColumn obj)
        {
            // Computes (17*31 + nameHash)*31 + typeHash, wrapping on overflow unless checked
            // arithmetic is enabled. It uses exactly the fields Equals checks, so columns that
            // compare equal always get the same hash.
            int hash = 17;
            hash = (hash * 31) + obj.ColumnName.GetHashCode();
            hash = (hash * 31) + obj.DataType.GetHashCode();
            return hash;
        }
    }

    public static class DataTableSchemaCompare
    {
        public static bool IsSubsetOf(this DataTable dtme, DataTable dtShouldBeSuperset)
        {
            bool result = false;

            if ((dtme != null) && (dtShouldBeSuperset != null))
            {
                var columnsMe = dtme.Columns.Cast<DataColumn>();
                var columnsSuper = dtShouldBeSuperset.Columns.Cast<DataColumn>();
                var exceptCol = columnsMe.Except(columnsSuper, DataColumnEqualityComparer.Instance);
                var numLeft = exceptCol.Count<DataColumn>();
                result = (numLeft == 0);
            }

            return result;
        }

        public static bool IsSuperSet(this DataTable dtme, DataTable dtShouldBeASubset)
        {
            bool result = false;

            if ((dtme != null) && (dtShouldBeASubset != null))
            {
                var columnsShouldBeSubset = dtShouldBeASubset.Columns.Cast<DataColumn>();
                var columnsSuper = dtme.Columns.Cast<DataColumn>();
                var exceptCol = columnsShouldBeSubset.Except(columnsSuper, DataColumnEqualityComparer.Instance);
                var numLeft = exceptCol.Count<DataColumn>();
                result = (numLeft == 0);
            }

            return result;
        }

        public static bool SchemaEquals(this DataTable dt, DataTable value)
        {
            bool result = false;

            if ((dt != null) && (value != null))
            {
                // Except only reports columns of dt that are missing from value, so without this
                // count check a table with extra columns would also match.
                if (dt.Columns.Count == value.Columns.Count)
                {
                    var colAColumns = dt.Columns.Cast<DataColumn>();
                    var colBColumns = value.Columns.Cast<DataColumn>();

                    var q = colAColumns.Except(colBColumns, DataColumnEqualityComparer.Instance);
                    var numLeft = q.Count<DataColumn>();
                    result = (numLeft == 0);
                }
            }
            return result;
        }
    }
}
