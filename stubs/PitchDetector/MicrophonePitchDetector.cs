// Stand-in for the PitchDetector asset's MicrophonePitchDetector. A device is a WAV file in MIC_DIR,
// read with NAudio.Core and looped. While Record is on, each frame takes the samples of the frame's
// time and reports every full block with its level in dB and the pitch found by autocorrelation.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.Events;

namespace PitchDetector {
    public class PitchEvent : UnityEvent<List<float>, int, float> { }

    public class MicrophonePitchDetector : MonoBehaviour {
        private const int BlockSize = 2048;
        private const float MinDecibels = -80;

        public PitchEvent onPitchDetected = new PitchEvent();
        public int micSampleRate = 44100;
        public bool Record { get; set; }

        private string device;
        private float[] input;
        private int position;
        private double due;
        private readonly List<float> taken = new List<float>();
        private float[] lastBlock = new float[0];

        public void SetMicrophone(string device) {
            this.device = device;
            input = null;
            position = 0;
        }

        private void Update() {
            if (!Record) return;
            if (input == null) input = Read(device ?? Microphone.devices[0]);
            if (input.Length == 0) return;
            for (due += Engine.deltaTime * micSampleRate; due >= 1; due--) {
                taken.Add(input[position]);
                position = (position + 1) % input.Length;
            }
            while (taken.Count >= BlockSize) {
                lastBlock = taken.GetRange(0, BlockSize).ToArray();
                taken.RemoveRange(0, BlockSize);
                onPitchDetected.Invoke(Pitches(lastBlock), BlockSize, Decibels(Rms(lastBlock)));
            }
        }

        /// <summary>The peak of the last `samples` samples taken; below zero, of the last block.</summary>
        public float MicrophoneLevelMaxDecibels(int samples) {
            List<float> last = new List<float>(lastBlock);
            if (samples >= 0) {
                last.AddRange(taken);
                last = last.GetRange(Math.Max(0, last.Count - samples), Math.Min(samples, last.Count));
            }
            float peak = 0;
            foreach (float sample in last) peak = Math.Max(peak, Math.Abs(sample));
            return Decibels(peak);
        }

        /// <summary>A device that is not there gives no samples, as a microphone that fails to start.</summary>
        private static float[] Read(string device) {
            string path = Path.Combine(Microphone.folder, device + ".wav");
            if (!File.Exists(path)) return new float[0];
            using (WaveFileReader reader = new WaveFileReader(path)) {
                ISampleProvider provider = reader.ToSampleProvider();
                int channels = reader.WaveFormat.Channels;
                List<float> samples = new List<float>();
                float[] buffer = new float[4096 * channels];
                int read;
                while ((read = provider.Read(buffer, 0, buffer.Length)) > 0) {
                    for (int i = 0; i < read; i += channels) samples.Add(buffer[i]);
                }
                return samples.ToArray();
            }
        }

        private static float Rms(float[] block) {
            double sum = 0;
            foreach (float sample in block) sum += sample * sample;
            return (float)Math.Sqrt(sum / block.Length);
        }

        private static float Decibels(float level) {
            return Math.Max(MinDecibels, 20 * (float)Math.Log10(level));
        }

        /// <summary>
        /// The lag between 50 and 800 Hz at which the block best matches itself. The block is voiced
        /// when that match, per sample overlapped, is at least half of the block's own energy.
        /// </summary>
        private List<float> Pitches(float[] block) {
            List<float> pitches = new List<float>();
            double energy = 0, best = 0;
            int bestLag = 0;
            foreach (float sample in block) energy += sample * sample;
            for (int lag = micSampleRate / 800; lag <= micSampleRate / 50; lag++) {
                double sum = 0;
                for (int i = 0; i + lag < block.Length; i++) sum += block[i] * block[i + lag];
                if (sum > best) {
                    best = sum;
                    bestLag = lag;
                }
            }
            if (bestLag > 0 && best * block.Length / (block.Length - bestLag) >= energy / 2) {
                pitches.Add((float)micSampleRate / bestLag);
            }
            return pitches;
        }
    }
}
