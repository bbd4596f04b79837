/*
 * Sets a Store setting by name from text through its converter.
 */
using System;
using CalendarSync.Framework.UL;
using Xunit;

namespace OutlookPlugin.Tests
{
    public class StoreTests
    {
        [Fact]
        public void ASettingIsSetByNameFromTextThroughItsConverter()
        {
            Store.Default.SetPropertyAsString("Intervaltimer", "7");

            Assert.Equal(7, Store.Default.Intervaltimer);
        }

        [Fact]
        public void ANameTheStoreLacksIsRefused()
        {
            // An unknown name ends in a NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Store.Default.SetPropertyAsString("Unbekannt", "7"));
        }
    }
}
