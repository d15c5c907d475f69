/*
 * Builds one instance of each registration wizard step up front, all sharing the same form and
 * limit, and hands them out by enum key. Each lookup returns the same instance every time, so a
 * step keeps its state across visits. Fetching a step also records it as the current step, and
 * callers reading CurrentStep later get whichever step was last requested.
 */
using System;
using System.Collections.Generic;
using LicensingFramework.Registration.Steps;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Helpers {
    public class StepManager {

        /// <summary>
        /// types of step available
        /// </summary>
        public enum Type { 
            PresentationStep, PersonalInfoStep, SerialNumberStep, TrialModeStep, TrialPhoneStep, TrialOnlineStep
        }

        /// <summary>
        /// Filled in the constructor with one entry for each of the six Type values, so a lookup by
        /// any member finds a step.
        /// </summary>
        private Dictionary<Type, Step> steps;

        private Step currentStep;
        public Step CurrentStep {
            get { return currentStep; }
        }

        public StepManager(SuperForm superForm, Limit limit) {
            steps = new Dictionary<Type, Step>();
            PresentationStep presentationStep = new PresentationStep(superForm, limit);
            PersonalInfoStep personalInfoStep = new PersonalInfoStep(superForm, limit);
            SerialNumberStep serialNumberStep = new SerialNumberStep(superForm, limit);
            TrialModeStep trialModeStep = new TrialModeStep(superForm, limit);
            TrialPhoneStep trialPhoneStep = new TrialPhoneStep(superForm, limit);
            TrialOnlineStep trialOnlineStep = new TrialOnlineStep(superForm, limit);
            steps[Type.PresentationStep] = presentationStep;
            steps[Type.PersonalInfoStep] = personalInfoStep;
            steps[Type.SerialNumberStep] = serialNumberStep;
            steps[Type.TrialModeStep] = trialModeStep;
            steps[Type.TrialPhoneStep] = trialPhoneStep;
            steps[Type.TrialOnlineStep] = trialOnlineStep;
        }

        public Step getStep(Type stepType) {
            // The assignment gives this lookup a side effect: the returned step becomes
            // CurrentStep even before the caller displays it.
            return currentStep = steps[stepType];
        }
    }
}
