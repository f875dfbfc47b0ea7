/*
 * Wraps a parameter id with a display name and a flag for whether it is bound per instance, and
 * compares wrappers by id alone. Built-in parameters take their label from LabelUtils, and other
 * parameters take the name of their element. The instance flag is set only when a definition is
 * available, either from a ParameterElement or passed in, and it is looked up in the document's
 * parameter bindings.
 */
using System;
using Autodesk.Revit.DB;
using Brimeto.Ribbon.Extensions;

namespace Brimeto.Ribbon.LeGen {

    public class NORRALINParameter : IEquatable<NORRALINParameter> {


        public NORRALINParameter(Document doc, BuiltInParameter id) : this(doc, new ElementId(id)) {
        }

        public bool IsInstanceParam { get; private set; } = false;
        public NORRALINParameter(Document doc, ElementId id) {
            Id = id;
            if (IsBuiltIn()) {
                Name = LabelUtils.GetLabelFor((BuiltInParameter)id.GetValue());
            }
            else {
                Name = doc.GetElement (id).Name;
            }
            if(doc.GetElement(id) is ParameterElement pe) {
                var paramDef = pe.GetDefinition();
                figureOutIfTypeOrInstance(doc, paramDef);
            }
        }

        public NORRALINParameter(Document doc, ElementId id, Definition paramDef) :this(doc,id) {
            figureOutIfTypeOrInstance(doc, paramDef);
        }

        private void figureOutIfTypeOrInstance(Document doc, Definition paramDef) {
            var bindings = doc.ParameterBindings;
            // A null binding, like a type binding, is not an InstanceBinding, so it leaves
            // IsInstanceParam false.
            Binding binding = bindings[paramDef];
            IsInstanceParam = binding is InstanceBinding;
        }

        public ElementId Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public static bool IsBuiltIn(ElementId Id) {
            // Built-in parameter ids are negative and lie below BuiltInParameter.INVALID, so this
            // comparison picks them out from user parameter ids.
            return Id.GetValue() < (int)BuiltInParameter.INVALID;
        }
        public bool IsBuiltIn() => IsBuiltIn(Id);

        public bool Equals(NORRALINParameter? other) {
            // Only Id is compared, which matches GetHashCode. Two wrappers for the same id are
            // therefore equal even when their names or instance flags differ.
            return this.Id == other.Id;
        }

        public override bool Equals(object? obj) {
            if (obj == null) return false;
            NORRALINParameter objAsPart = obj as NORRALINParameter;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }
        public override int GetHashCode() {
            return Id.GetHashCode();
        }
        public static bool operator == (NORRALINParameter left, NORRALINParameter right) {
            // If either side is null, the comparison goes to the static object.Equals. That
            // returns true only when both sides are null and never dereferences a null operand.
            if (left is null || right is null) {
                return Equals(left, right);
            }

            return left.Equals(right);
        }

        public static bool operator !=(NORRALINParameter left, NORRALINParameter right) {
            return !(left == right);
        }
    }
}
