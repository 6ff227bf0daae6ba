/*
 * Declares an attribute that takes a string and then discards it, storing nothing.
 */
namespace A {
    using System;

    class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }
}
