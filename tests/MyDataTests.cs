/*
 * Tests when MyData raises PropertyChanged and whether handlers added or removed from two threads
 * at once are all kept or all removed. Listen records each raised name in a list. OnTwoThreads
 * runs one action the same number of times on two threads that start together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Xunit;

namespace PELNORIO.Tests
{
    public class MyDataTests
    {
        private static List<string> Listen(MyData data)
        {
            List<string> names = new List<string>();
            // The handler is never detached, so the list records every later raise on this
            // instance.
            data.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
            return names;
        }

        private static void OnTwoThreads(int times, Action action)
        {
            // The barrier makes both loops start together so that their calls overlap; the action
            // runs 2 × times in all.
            Barrier start = new Barrier(2);
            ThreadStart loop = () =>
            {
                start.SignalAndWait();
                for (int i = 0; i < times; i++)
                {
                    action();
                }
            };
            Thread other = new Thread(loop);
            other.Start();
            // The calling thread runs the second loop itself, and the join makes every call finish
            // before this returns.
            loop();
            other.Join();
        }

        [Fact]
        public void TheValue_ReadsBackAndRaisesOnEveryNonEmptySet()
        {
            MyData data = new MyData();
            List<string> names = Listen(data);

            data.TheValue = "one";
            // Both sets give the same non-empty value, and both are expected to raise.
            data.TheValue = "one";

            Assert.Equal("one", data.TheValue);
            Assert.Equal(new[] { "TheValue", "TheValue" }, names);
        }

        [Fact]
        public void TheValue_NullOrEmptyRaisesOnlyWhenItDiffers()
        {
            MyData data = new MyData();
            List<string> names = Listen(data);

            // A fresh instance is expected to raise nothing for an empty set; the first null
            // differs and raises, and the repeated null does not.
            data.TheValue = String.Empty;
            Assert.Empty(names);

            data.TheValue = null;
            data.TheValue = null;
            Assert.Null(data.TheValue);
            Assert.Single(names);

            data.TheValue = String.Empty;
            Assert.Equal(2, names.Count);
        }

        [Fact]
        public void PropertyChanged_HandlersRemovedFromTwoThreadsAreAllSilent()
        {
            MyData data = new MyData();
            int calls = 0;
            PropertyChangedEventHandler handler = (sender, e) => Interlocked.Increment(ref calls);
            for (int i = 0; i < 10000; i++)
            {
                data.PropertyChanged += handler;
            }

            // 5000 removals on each thread take away all 10000 copies of the handler only if no
            // removal is lost.
            OnTwoThreads(5000, () => data.PropertyChanged -= handler);
            data.TheValue = "one";

            Assert.Equal(0, calls);

            // No assertion follows: this part passes if concurrent adds, removes and raises throw
            // nothing.
            OnTwoThreads(100000, () =>
            {
                data.PropertyChanged += handler;
                data.PropertyChanged -= handler;
                data.TheValue = "one";
            });
        }

        [Fact]
        public void PropertyChanged_HandlersAddedFromTwoThreadsAreAllCalled()
        {
            MyData data = new MyData();
            int calls = 0;
            PropertyChangedEventHandler handler = (sender, e) => Interlocked.Increment(ref calls);

            OnTwoThreads(100000, () => data.PropertyChanged += handler);
            data.TheValue = "one";

            // The one delegate was added 200000 times and is called once for each addition.
            Assert.Equal(200000, calls);
        }

        [Fact]
        public void NotifyPropertyChanged_RaisesWithSenderAndTheMemberNamed()
        {
            MyData data = new MyData();
            object heardSender = null;
            string heardName = null;
            data.PropertyChanged += (sender, e) =>
            {
                heardSender = sender;
                heardName = e.PropertyName;
            };

            // The name of the member in the lambda's body, here String.Empty, becomes the property
            // name.
            data.NotifyPropertyChanged(() => String.Empty);

            Assert.Same(data, heardSender);
            Assert.Equal("Empty", heardName);
        }

        [Fact]
        public void NotifyPropertyChanged_RaisesNothingForALambdaThatIsNotAMemberAccess()
        {
            MyData data = new MyData();
            List<string> names = Listen(data);

            data.NotifyPropertyChanged(() => 5);
            data.NotifyPropertyChanged(() => data.ToString());

            Assert.Empty(names);
        }
    }
}
