using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Models;
using Idea.Conveyor.Core.Properties;
using Idea.Conveyor.Core.Settings;
using IDEA.CommonModels.Interfaces;
using IDEA.Hardware.Interfaces;
using IDEA.Settings.Manager;
using Serilog;
using System;
using System.Runtime.CompilerServices;

namespace Idea.Conveyor.Core.Utilities
{
    /// <summary>
    /// Utilities for validating conveyor lengths.
    /// </summary>
    public class CustomConveyorUtilities
    {

        /// <summary>
        /// Determines whether a conveyor length is valid based on the provided conveyor length provider.
        /// </summary>
        /// <param name="provider">The conveyor length provider containing the distance and test execution data provider.</param>
        /// <param name="errMessage">The out parameter containing the error message if the conveyor length is not valid.</param>
        /// <returns>True if the conveyor length is valid; otherwise, false.</returns>
        public static bool IsValidConveyorLength(ConveyorTargetLengthProvider provider, out string errMessage)
        {
            // Checks either a fixed distance or the length looked up for the current model, chosen
            // by UseTEProvider.
            if (!provider.UseTEProvider)
            {
                return IsValidConveyorLength(provider.DistanceInMillimeters, out errMessage);
            }

            return IsValidConveyorLength(provider.TEDataProvider, out errMessage);
        }

        /// <summary>
        /// Determines whether a conveyor length is valid based on the provided model data provider.
        /// </summary>
        /// <param name="modelProvider">The model data provider.</param>
        /// <param name="errMessage">The out parameter containing the error message if the conveyor length is not valid.</param>
        /// <returns>True if the conveyor length is valid; otherwise, false.</returns>
        public static bool IsValidConveyorLength(ITEModelDataProvider modelProvider, out string errMessage)
        {
            // The model's length is looked up through ConveyorService and then checked like a
            // fixed distance.
            double conveyorLength = ConveyorService.GetConveyorLengthForModel(modelProvider);
            return IsValidConveyorLength(conveyorLength, out errMessage);
        }

        /// <summary>
        /// Determines whether the given target length is valid for the conveyor based on the conveyor settings.
        /// </summary>
        /// <param name="targetLength">The target length to be checked.</param>
        /// <param name="errMessage">The error message if the target length is not valid.</param>
        /// <returns>True if the target length is valid; otherwise, false.</returns>
        public static bool IsValidConveyorLength(double targetLength, out string errMessage)
        {
            errMessage = null;

            try
            {
                var appConveyorSettings = SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName);
                double minLength = appConveyorSettings.MinConveyorLength;
                Log.Debug("Min open length is {MinLength}. Target Length: {TargetLength}", minLength, targetLength);

                if (targetLength < minLength)
                {
                    Log.Debug("Min open length condition NOT met.");
                    errMessage = Resource.ConveyorOutOfRangeLength ?? "";
                    return false;
                }

                Log.Debug("Min open length condition met.");
                return true;

            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred validating conveyor length.");
                errMessage = Resource.SeeOutputDetailsMessage;
                return false;
            }
        }
    }
}
