// The stand-in for Revit: Revit is a host program that these machines lack. This reads the
// stand-in's model files, an XML form that shared/design.md describes, into a Document.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB {
    internal static class ModelFile {
        internal static Document Read(Application application, string path) {
            var root = XDocument.Load(path).Root;
            var document = new Document(application, path) { PathName = (string)root.Attribute("PathName") ?? path };
            Element Named(string name) => document.Elements.First(x => x.Name == name);

            foreach (var x in root.Elements()) {
                var name = (string)x.Attribute("Name");
                Element element = x.Name.LocalName switch {
                    "TextNoteType" => new TextNoteType(),
                    "FilledRegionType" => new FilledRegionType(),
                    "FillPattern" => new FillPatternElement(new FillPattern((bool?)x.Attribute("Solid") ?? false)),
                    "LinePattern" => new LinePatternElement(),
                    "ProjectParameter" => new ParameterElement(new Definition(name)),
                    "ElementType" => new ElementType { Category = new Category(Parse<BuiltInCategory>((string)x.Attribute("Category"))) },
                    "Filter" => new ParameterFilterElement(
                        ((string)x.Attribute("Categories")).Split(' ').Select(c => new ElementId(Parse<BuiltInCategory>(c))).ToList(),
                        x.Attribute("Parameter") is { } rule ? new ElementParameterFilter(rule.Value, (string)x.Attribute("Value")) : null),
                    "View" => new View { ViewType = Parse<ViewType>((string)x.Attribute("ViewType")) },
                    _ => throw new FormatException($"{path}: unknown element {x.Name}")
                };
                element.Name = name;
                document.Add(element);
                if ((bool?)x.Attribute("Default") == true)
                    document.defaultTypeIds[Parse<ElementTypeGroup>(x.Name.LocalName)] = element.Id;

                if (element is TextNoteType) {
                    var size = new Parameter(new ElementId(BuiltInParameter.TEXT_SIZE),
                        new Definition(LabelUtils.GetLabelFor(BuiltInParameter.TEXT_SIZE)), null, (double)x.Attribute("TextSize"));
                    element.parameters[BuiltInParameter.TEXT_SIZE.ToString()] = size;
                }
                else if (element is ParameterElement parameterElement) {
                    document.ParameterBindings.bindings[parameterElement.GetDefinition()] =
                        (string)x.Attribute("Binding") == "Instance" ? new InstanceBinding() : new TypeBinding();
                }

                foreach (var p in x.Elements("Parameter")) {
                    var parameterName = (string)p.Attribute("Name");
                    var value = (string)p.Attribute("Value");
                    element.parameters[parameterName] = Enum.TryParse(parameterName, out BuiltInParameter builtIn)
                        ? new Parameter(new ElementId(builtIn), new Definition(LabelUtils.GetLabelFor(builtIn)), value)
                        : Named(parameterName) is ParameterElement projectParameter
                            ? new Parameter(projectParameter.Id, projectParameter.GetDefinition(), value)
                            : throw new FormatException($"{path}: unknown parameter {parameterName}");
                }

                foreach (var o in x.Elements("FilterOverride")) {
                    var settings = new OverrideGraphicSettings();
                    foreach (var a in o.Attributes().Where(a => a.Name != "Filter")) {
                        var member = a.Name.LocalName;
                        if (member.EndsWith("Color")) {
                            var rgb = a.Value.Split(' ').Select(c => byte.Parse(c, CultureInfo.InvariantCulture)).ToArray();
                            typeof(OverrideGraphicSettings).GetProperty(member).SetValue(settings, new Color(rgb[0], rgb[1], rgb[2]));
                        }
                        else {
                            typeof(OverrideGraphicSettings).GetProperty(member + "Id").SetValue(settings, Named(a.Value).Id);
                        }
                    }
                    ((View)element).AddFilter(Named((string)o.Attribute("Filter")).Id, settings);
                }
            }

            document.ActiveView = (View)Named((string)root.Attribute("ActiveView"));
            return document;
        }

        private static T Parse<T>(string value) => (T)Enum.Parse(typeof(T), value);
    }
}
