/*
 * Checks that the observer named in configuration is called before and after each DataAccess call
 * with that call's own arguments, in call order, and that a failing call is heard before but not
 * after.
 */
using System.Collections.Generic;

using BrariVan.Core.DataAccess;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    public class ObserverTests
    {
        [Fact]
        public void TheConfiguredObserverHearsPreAndPostAroundEachCallWithItsArguments()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                Assert.IsType<RecordingObserver>(dataAccess.Observer);
                // Heard is static and so shared across DataAccess instances; clearing it first
                // keeps calls from earlier tests out.
                RecordingObserver.Heard.Clear();

                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
                Widget widget = new Widget { Name = "observed" };
                dataAccess.CreateObject(s, widget);
                dataAccess.RetrieveObject(s, typeof(Widget), widget.Id);
                Assert.Throws<InvalidSessionException>(() => dataAccess.Connect(null));

                // Copied before Close, so the close's own notifications are not counted.
                List<object[]> heard = new List<object[]>(RecordingObserver.Heard);
                s.Close();
                Assert.Equal(new object[] { "PreOpenSession", TestDatabase.Credentials, false, ConnectionType.Connected }, heard[0]);
                Assert.Equal(new object[] { "PostOpenSession", TestDatabase.Credentials, false, ConnectionType.Connected }, heard[1]);
                Assert.Equal(new object[] { "PreCreateObject", s, widget }, heard[2]);
                Assert.Equal(new object[] { "PostCreateObject", s, widget }, heard[3]);
                Assert.Equal(new object[] { "PreRetrieveObject", s, typeof(Widget), widget.Id }, heard[4]);
                Assert.Equal(new object[] { "PostRetrieveObject", s, typeof(Widget), widget.Id }, heard[5]);
                // Connect(null) throws, so only its Pre entry appears and the list stops at seven.
                Assert.Equal(new object[] { "PreConnect", null }, heard[6]);
                Assert.Equal(7, heard.Count);
            }
        }
    }
}
