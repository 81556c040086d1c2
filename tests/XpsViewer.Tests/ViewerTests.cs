/*
 * Checks three helpers the viewer's host depends on. WPFUtil reads the interface id from
 * IXpsViewer's type, and SysUtils.CompareText orders strings without regard to case, returning
 * zero, a negative or a positive number. The class-reference helpers report an exception class's
 * identity, name, parent and ancestry.
 */
using System;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;
using HwndSourceMain;
using Xunit;

namespace XpsViewer.Tests
{
    public class ViewerTests
    {
        [Fact]
        public void HostAsksForTheViewerByItsInterfaceId()
        {
            Guid iid = WPFUtil.Units.WPFUtil.GetInterfaceIID(typeof(IXpsViewer));
            Assert.Equal(new Guid("495fc220-1535-4e76-a5e1-8a9837de9ab3"), iid);
        }

        [Fact]
        public void EncoderChoiceIgnoresCase()
        {
            Assert.Equal(0, SysUtils.CompareText(".PNG", ".png"));
            Assert.True(SysUtils.CompareText(".bmp", ".png") < 0);
            Assert.True(SysUtils.CompareText(".png", ".BMP") > 0);
        }

        [Fact]
        public void ClassReferencesKnowTheirClass()
        {
            TMetaClass factory = ERangeError.MetaClass.Instance;
            Assert.IsType<ERangeError>(ERangeError.MetaClass.Instance.Create("x"));
            Assert.Same(factory, TObjectHelper.ClassType(new ERangeError()));
            Assert.Equal("ERangeError", TObjectHelper.ClassName(factory));
            Assert.True(TObjectHelper.ClassNameIs(factory, "erangeerror"));
            Assert.False(TObjectHelper.ClassNameIs(factory, "ERangeErrors"));
            // The parent of ERangeError's class reference maps back to ArithmeticException.
            // InheritsFrom follows the chain up to Exception but does not cross to an unrelated
            // class.
            Assert.Equal(typeof(ArithmeticException), TObjectHelper.ClassInfo(TObjectHelper.ClassParent(factory)));
            Assert.True(TObjectHelper.InheritsFrom(factory, Elrevia.Delphi.Units.System.ClassRefOfType(typeof(Exception).TypeHandle)));
            Assert.False(TObjectHelper.InheritsFrom(factory, TAliasAttribute.MetaClass.Instance));
        }
    }
}
