/*
 * Three styles for creating paths: straight, quadratic Bezier or Bezier.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    public enum PathCreateStyle { Straight, QuadraticBezier, Bezier }
}
