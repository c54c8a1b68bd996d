/*
 * Declares a progress reporter contract: advancing by a step and setting the step, minimum and
 * maximum.
 */
using System;

namespace DevExpress.ZenmeRix.VersionTool
{
    public interface IProgress
    {
        void Step();
        void SetStep(int step);
        void SetMinimum(int min);
        void SetMaximum(int max);
    }
}
