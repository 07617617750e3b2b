/*
 * Public-field data holders for one scripted step: a pair of doubles, plus a step record with
 * trigger flags, power targets, a list of percent pairs and ramp settings.
 */
using LoadBankUI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    public class DoublePair
    {
        public double D1 = 0;
        public double D2 = 0;
    }

    public class Script2StepData
    {
        public int StepType = -1;

        public bool TriggerGroupsToCaptureChange = true;
        public bool TriggerGroupToCaptureSteady = true;
        public bool AutoFieldNote = true;

        public Object Rest_Do_Nothing_ForDuration = null;

        /// <summary>
        /// Both power values start as NaN, which compares unequal to every value, itself included.
        /// </summary>
        public double KW = double.NaN;
        public double KVAR = double.NaN;

        public List<DoublePair> aryPercentsToTravel = new List<DoublePair>();

        public Object RampStart = null;
        public Object RampEnd = null;
        public int RampDivisions = 1;
        public int RampDurationPerDivision = 1;
    }
}
