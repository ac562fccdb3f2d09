/*
 * Exception type with only the standard message and inner-exception constructors, adding no data
 * of its own.
 */
using System;

namespace Core.Helpers.Exceptions {
    public class FormDataInvalidException : Exception {
        public FormDataInvalidException() { }
        public FormDataInvalidException(string message) : base(message) { }
        public FormDataInvalidException(string message, System.Exception inner) : base(message, inner) { }
    }
}
