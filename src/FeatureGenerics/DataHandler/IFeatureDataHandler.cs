/*
 * Declares what a feature's data handler exposes: identifying data, an attached script, a current
 * and a temporary view model, the nodes used for reading and writing, and status flags and
 * messages about the last action. Callers start reads, writes and resets through the methods. They
 * learn of outcomes through the four events, whose arguments carry either feature or result data.
 * SetActionResultStatus takes the result flag and message that ActionResult and StatusMessage also
 * expose.
 */
using CommLayerInterface;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using System;
using System.Collections.Generic;

namespace FeatureGenerics.DataHandler
{
	public interface IFeatureDataHandler
	{
		event EventHandler<ResultEventArgs> ErrorMessage;
		event EventHandler<FeatureEventArgs> FeatureDataReceived;
		event EventHandler<FeatureEventArgs> FeatureDataReset;
		event EventHandler<FeatureEventArgs> FeatureDataWritten;

		string FeatureId { get; }
		string FeatureLongName { get; }
		List<ushort> FeatureMemoryBanks { get; }
		IFeatureScript Script { get; set; }
		FeatureViewModel Model { get; }
		FeatureViewModel TempModel { get; set; }
		List<string> FeaturesPending { get; }
		bool ReadWriteResult { get; set; }
		ReadWriteStatus State { get; set; }
		NetworkNode ReadNode { get; set; }
		NetworkNode WriteNode { get; set; }
		bool ActionResult { get; set; }
		string StatusMessage { get; set; }
		bool RecoverableErrorDetectedDuringRead { get; set; }

		void SetActionResultStatus(bool result, string message);
		void HandleFeatureDataReceived(string featureName);
		void InvokeErrorMessage(string message, string title = null);
		void ReadEnabled();
		void ReadConfiguration();
		void WriteEnabled();
		void WriteConfiguration();
		void ResetConfiguration();
	}
}
