using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace MinoniaMusicNote
{
    /// <summary>
    /// One note of the song.
    /// </summary>
    public class MidiNote
    {
        /// <summary>
        /// Seconds from the song's start.
        /// </summary>
        public float time;
    }

    public class MidiReader
    {
        /// <summary>
        /// 500000 microseconds per quarter note, the 120 bpm a MIDI file plays at until its first
        /// tempo change.
        /// </summary>
        private const int DEFAULT_TEMPO = 500000;

        /// <summary>
        /// Reads a Standard MIDI File: every note-on with a velocity above 0, over all tracks, in
        /// time order. Ticks become seconds through the file's tempo changes, which may sit in any
        /// track. Example: at 480 ticks per quarter note and 120 bpm, tick 960 is 1 s.
        /// </summary>
        public static List<MidiNote> Read(byte[] bytes)
        {
            MidiFile midiFile;
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                midiFile = new MidiFile(stream, false);
            }

            List<long> noteTicks = new List<long>();
            List<TempoEvent> tempos = new List<TempoEvent>();
            for (int track = 0; track < midiFile.Tracks; track++)
            {
                foreach (MidiEvent midiEvent in midiFile.Events[track])
                {
                    NoteOnEvent noteOn = midiEvent as NoteOnEvent;
                    TempoEvent tempo = midiEvent as TempoEvent;
                    // A note-on with velocity 0 is a note-off.
                    if (noteOn != null && noteOn.CommandCode == MidiCommandCode.NoteOn && noteOn.Velocity > 0)
                    {
                        noteTicks.Add(noteOn.AbsoluteTime);
                    }
                    else if (tempo != null)
                    {
                        tempos.Add(tempo);
                    }
                }
            }

            // Stable sorts: notes on the same tick keep their track order, and of two tempo
            // changes on one tick the later one wins.
            noteTicks = noteTicks.OrderBy(tick => tick).ToList();
            tempos = tempos.OrderBy(tempo => tempo.AbsoluteTime).ToList();

            double ticksPerQuarter = midiFile.DeltaTicksPerQuarterNote;
            List<MidiNote> notes = new List<MidiNote>();
            int tempoId = 0;
            long segmentTick = 0;
            double segmentSeconds = 0;
            int microsecondsPerQuarter = DEFAULT_TEMPO;
            foreach (long tick in noteTicks)
            {
                // Each tempo change up to this note closes a segment at the old tempo.
                while (tempoId < tempos.Count && tempos[tempoId].AbsoluteTime <= tick)
                {
                    segmentSeconds += (tempos[tempoId].AbsoluteTime - segmentTick) * microsecondsPerQuarter / (ticksPerQuarter * 1000000.0);
                    segmentTick = tempos[tempoId].AbsoluteTime;
                    microsecondsPerQuarter = tempos[tempoId].MicrosecondsPerQuarterNote;
                    tempoId++;
                }

                MidiNote note = new MidiNote();
                note.time = (float)(segmentSeconds + (tick - segmentTick) * microsecondsPerQuarter / (ticksPerQuarter * 1000000.0));
                notes.Add(note);
            }

            return notes;
        }
    }
}
