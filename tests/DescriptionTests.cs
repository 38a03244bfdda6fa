/*
 * Checks that Description returns an enum member's [Description] text or, without one, its name,
 * lists members as DictionaryEntry pairs in declaration order, and finds a member by its text.
 */
using System.Collections;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Utility;
using Xunit;

public class DescriptionTests
{
    public enum Band
    {
        [Description("Low band")]
        Low,
        High
    }

    [Fact]
    public void GetAttributeAndToList()
    {
        Assert.Equal("Low band", Description.GetAttribute(Band.Low));
        Assert.Equal("High", Description.GetAttribute(Band.High));

        IList list = Description.ToList(typeof(Band));
        Assert.Equal(2, list.Count);
        Assert.Equal(new DictionaryEntry(Band.Low, "Low band"), list[0]);
        Assert.Equal(new DictionaryEntry(Band.High, "High"), list[1]);
    }

    [Fact]
    public void FindByDescription()
    {
        Assert.Equal(Band.Low, Description.FindByDescription("Low band", typeof(Band)));
        Assert.Equal(Band.High, Description.FindByDescription("High", typeof(Band)));
        // The lookup is case-sensitive, and no match gives null.
        Assert.Null(Description.FindByDescription("low band", typeof(Band)));
    }
}
