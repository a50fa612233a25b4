/*
 * Display copy of a stored-procedure or query parameter, holding its name, database type name and
 * type name. It is filled from a ParameterDefinition or built empty and set through the
 * properties.
 */
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using System;
using System.ComponentModel;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverParameterDefinition
    {
        public SilverParameterDefinition()
        {
        }

        public SilverParameterDefinition(ParameterDefinition pr)
        {
            Name = pr.Name;
            DBTypeName = pr.DBTypeName;
            TypeName = pr.TypeName;
        }
        private String name;
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String dbtypename;
        public String DBTypeName
        {
            get
            {
                return dbtypename;
            }
            set { dbtypename = value; }
        }

        private String typename;
        public String TypeName
        {
            get { return typename; }
            set { typename = value; }
        }

        public override string ToString()
        {
            // Formats as name then database type in parentheses, for example "CustomerId (int)". A
            // null DBTypeName gives "CustomerId ()", because string.Format renders a null argument
            // as empty text.
            return string.Format("{0} ({1})", Name, DBTypeName);
        }

    }
}
