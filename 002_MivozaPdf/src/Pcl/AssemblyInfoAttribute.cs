/*
 * An attribute that takes one string argument, which its constructor discards.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
