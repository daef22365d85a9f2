// The letter page's Listen link: shows the audio player and scrolls to it.
function showAudioPlayer() {
    var player = document.getElementById('audio-player');
    player.classList.remove('hidden');
    player.scrollIntoView();
}
