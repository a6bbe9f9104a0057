/*
 * Marks an Easy Projects client as something to dispose when done.
 */
using System;

namespace EvbeVel.Client
{
    public interface IEasyProjectsClient : IDisposable
    {
    }
}
