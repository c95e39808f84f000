/*
 * Shows an input box seeded with three words, splits the answer on spaces and queues each word on
 * a two-thread GOThreadPool. It then polls until the pool reports no more work before the using
 * block disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace GOSyncUtils.Example
{
    /// <summary>
    /// Asks for a few words and prints each one from a GOThreadPool worker thread.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            string text = "one two three";
            DialogResult result = GOInputBoxUtil.InputBox("GOSyncUtils example", "Words to process:",
                ref text, 100, 100);
            // A cancelled dialog gives no words, so one early exit covers both cancel and a blank
            // answer; RemoveEmptyEntries makes "a  b" give two words, not three.
            string[] words = result == DialogResult.OK
                ? text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (words.Length == 0)
            {
                Console.WriteLine(result == DialogResult.OK ? "No words given: nothing queued." : "Cancelled: nothing queued.");
                return;
            }

            using (GOThreadPool pool = new GOThreadPool(2))
            {
                foreach (string word in words)
                {
                    // Each item pairs the argument with a ParameterizedThreadStart, so PrintWord
                    // receives the word as its object parameter.
                    pool.QueueWorkItem(new KeyValuePair<Object, Delegate>(word, new ParameterizedThreadStart(PrintWord)));
                }
                // Waiting here keeps Dispose, which stops new starts, from running while words are
                // still queued.
                while (pool.HasMoreWork())
                {
                    Thread.Sleep(10);
                }
                Console.WriteLine("Queued {0} work items.", words.Length);
            }
        }

        static void PrintWord(object word)
        {
            Console.WriteLine("{0} (thread {1})", word, Thread.CurrentThread.ManagedThreadId);
        }
    }
}
