/*
 * Tags a property with the command-line switch name that OptionsMapper reads to fill it.
 */
using System;



namespace CreateModule
{
    class OptionPropertyAttribute : Attribute
    {
        public OptionPropertyAttribute()
        {

        }

        public OptionPropertyAttribute(string optionName)
        {
            this.OptionName = optionName;
        }


        public string OptionName { get; set; }
    }
}
